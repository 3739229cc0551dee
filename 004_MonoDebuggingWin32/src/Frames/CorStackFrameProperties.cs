/*
 * Computes everything once, in the constructor. The function may be missing, in which case the
 * method name and location stay empty. The module's symbols give the frame's sequence point, and
 * from it the file and line.
 */
using Debugger.Common;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Utils;
using Mono.Debugging.Win32.Utils;

namespace Mono.Debugging.Win32.Frames
{
  /// <summary>
  /// What the debugger shows of a frame of the CLR: its place in the sources from its module's symbols,
  /// and whether it is the user's code.
  /// </summary>
  public class CorStackFrameProperties : IStackFrameProperties
  {
    public CorStackFrameProperties([NotNull] ICorFrame frame, [NotNull] CorDebuggerSession session,
      [CanBeNull] FramePropertiesCalculationOptions options)
    {
      var function = frame.GetFunctionSafe();
      var module = function?.GetModule();
      var method = function?.GetMethodInfo(session);
      FrameOrigin = session.CorExceptionEventsProcessor.ExternalCodeInfoProvider.GetFrameInfo(frame).ToFrameOrigin();
      // A frame that implements ICorDebugILFrame counts as IL; every other frame counts as native.
      FrameKind = frame.CorDebugFrame.Is<ICorDebugILFrame>() ? StackFrameKind.ILFrame : StackFrameKind.NativeFrame;
      MethodName = method?.Method.Name ?? "";
      // The owner's full name joined to the method name, for example "N.C.Run".
      var methodName = method == null ? "" : method.OwnerType.FullName + "." + method.Method.Name;
      var sequencePoint = module == null
        ? null
        : FrameUtil.GetSequencePoint(frame, session.AppDomainsManager.GetOrCreateModuleInfo(module).Symbols,
          options?.SymbolsSourceType ?? SymbolsSourceType.Clr, false);
      SourceLocation = new SourceLocation(methodName, sequencePoint?.Document.URL.FullPath, sequencePoint?.StartLine ?? 0);
    }

    public StackFrameOrigin FrameOrigin { get; }

    public StackFrameKind FrameKind { get; }

    public string MethodName { get; }

    public SourceLocation SourceLocation { get; }
  }
}
