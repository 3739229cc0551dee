using JetBrains.Annotations;
using Mono.Debugger.Soft;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Debugger.Common;

namespace Mono.Debugging.Soft.Threads
{
  /// <summary>
  /// What the debugger shows of a frame on the Mono runtime: its place in the sources from the
  /// module's symbols (the runtime's own location where they have none) and whether it is the user's code.
  /// </summary>
  public class SoftStackFrameProperties : IStackFrameProperties
  {
    public SoftStackFrameProperties([NotNull] StackFrame frame, [NotNull] SoftDebuggerSession session,
      [CanBeNull] FramePropertiesCalculationOptions options)
    {
      var method = frame.Method;
      FrameOrigin = session.IsUserAssembly(method.DeclaringType.Assembly) ? StackFrameOrigin.UserCode : StackFrameOrigin.External;
      FrameKind = frame.IsNativeTransition ? StackFrameKind.NativeFrame : StackFrameKind.ILFrame;
      MethodName = method.Name;
      var methodName = method.DeclaringType.FullName + "." + method.Name;
      var sequencePoint = session.GetManagedSequencePoint(frame,
        session.AppDomainsManager.GetOrCreateModuleInfo(method.DeclaringType.Module), options?.SymbolsSourceType ?? SymbolsSourceType.Clr, false);
      SourceLocation = sequencePoint == null
        ? new SourceLocation(methodName, frame.FileName, frame.LineNumber)
        : new SourceLocation(methodName, sequencePoint.Document.URL.FullPath, sequencePoint.StartLine);
    }

    public StackFrameOrigin FrameOrigin { get; }

    public StackFrameKind FrameKind { get; }

    public string MethodName { get; }

    public SourceLocation SourceLocation { get; }
  }
}
