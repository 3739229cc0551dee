/*
 * Writes the register set that LLDB supplies into a thread of the process. The CPU context
 * processor of the session chooses the 64-bit or the WOW64 form of it.
 */
using Mono.Debugging.Win32.ThreadContexts;

namespace Mono.Debugging.Win32.MixedMode.LLDBCommands
{
  /// <summary>
  /// Writes the registers LLDB gives into a thread of the process.
  /// </summary>
  public class SetThreadContextCommand : LLDBHelperCommandBase<DotnetDebuggerRequest.SetThreadContext, bool>
  {
    private readonly CorDebuggerSession mySession;

    public SetThreadContextCommand(CorDebuggerSession session)
    {
      mySession = session;
    }

    public override bool Execute(DotnetDebuggerRequest.SetThreadContext arg)
    {
      // A 64-bit context processor takes Context64; any other takes the WOW64 context.
      var context = ContextProcessorUtils.Is64Bit(mySession.CorContextProcessor) ? (IContext)arg.Context64 : arg.ContextWOW64;
      mySession.CorContextProcessor.SetThreadContext(context, arg.ThreadId, mySession.CorProcess);
      // Returns true whenever SetThreadContext returns without throwing.
      return true;
    }
  }
}
