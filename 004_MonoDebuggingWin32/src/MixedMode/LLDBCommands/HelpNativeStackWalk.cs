using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.Interop.WinApi;
using JetBrains.UI.Interop;
using Mono.Debugging.Win32.ThreadContexts;

namespace Mono.Debugging.Win32.MixedMode.LLDBCommands
{
  /// <summary>
  /// LLDB can't unwind managed frames: given the IP of one, answers the IP of its caller, found by
  /// the runtime's stack walk of the thread; 0 when the IP is no frame of a managed thread or the
  /// frame has no caller.
  /// </summary>
  public class HelpNativeStackWalk : LLDBHelperCommandBase<DotnetDebuggerRequest.HelpNativeStackWalk, ulong>
  {
    private readonly CorDebuggerSession mySession;

    public HelpNativeStackWalk(CorDebuggerSession session)
    {
      mySession = session;
    }

    public override ulong Execute(DotnetDebuggerRequest.HelpNativeStackWalk arg)
    {
      if (!mySession.CorProcess.TryGetThreadIfExistsAndManaged((int)arg.ThreadId, out var thread))
        return 0;
      thread.QIStrong<ICorDebugThread3>().CreateStackWalk(out var stackWalk).AssertSucceeded();
      do
      {
        if (mySession.CorContextProcessor.GetThreadContext(stackWalk, ContextFlagsMask.CONTEXT_CONTROL).GetIp() == arg.Ip)
          return stackWalk.Next().SUCCEEDED() ? mySession.CorContextProcessor.GetThreadContext(stackWalk, ContextFlagsMask.CONTEXT_CONTROL).GetIp() : 0;
      } while (stackWalk.Next().SUCCEEDED());
      return 0;
    }
  }
}
