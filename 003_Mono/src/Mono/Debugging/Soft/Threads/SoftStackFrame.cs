using JetBrains.Annotations;
using Mono.Debugger.Soft;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Client;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Soft.Threads
{
  /// <summary>
  /// A frame of a thread on the Mono runtime, with its properties from its module's symbols and its
  /// method's metadata from the module's file.
  /// </summary>
  public class SoftStackFrame : StackFrame<StackFrame>
  {
    private readonly SoftDebuggerSession mySession;
    private FramePropertiesCalculationOptions myOptions;
    private IStackFrameProperties myProperties;
    private IFramePhysicalAdapter myPhysicalAdapter;

    public SoftStackFrame([NotNull] ICallStack callStack, [NotNull] StackFrame frame, [NotNull] SoftDebuggerSession session)
      : base(callStack, frame)
    {
      mySession = session;
    }

    public override IStackFrameProperties Properties => myProperties ??= new SoftStackFrameProperties(Frame, mySession, myOptions);

    public override IDebuggerSession DebuggerSession => mySession;

    public override IModuleInfo ModuleInfo => mySession.AppDomainsManager.GetOrCreateModuleInfo(Frame.Method.DeclaringType.Module);

    public override IFramePhysicalAdapter PhysicalAdapter => myPhysicalAdapter ??= new SoftFramePhysicalAdapter(Frame, mySession);

    /// <summary>
    /// The properties are worked out anew from the symbols the options name.
    /// </summary>
    public override void SetOptions(FramePropertiesCalculationOptions options)
    {
      myOptions = options;
      myProperties = null;
    }
  }
}
