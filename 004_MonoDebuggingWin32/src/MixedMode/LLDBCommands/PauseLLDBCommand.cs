using System.Linq;
using JetBrains.Interop.Windows.Declarations.Constants;
using JetBrains.UI.Interop;

namespace Mono.Debugging.Win32.MixedMode.LLDBCommands
{
  /// <summary>
  /// Stops the process on LLDB's request and tells LLDB, as a breakpoint on the active managed
  /// thread or else on a native one, and the IDE, as a native stop. False when there is no thread
  /// to stop on.
  /// </summary>
  public class PauseLLDBCommand : LLDBHelperCommandBase<DotnetDebuggerRequest.Pause, bool>
  {
    private readonly CorDebuggerSession mySession;
    private readonly MixedModeEventsProcessingThread myProcessingThread;
    private readonly MixedModeThreadsTracker myThreadsTracker;

    public PauseLLDBCommand(CorDebuggerSession session, MixedModeEventsProcessingThread processingThread, MixedModeThreadsTracker threadsTracker)
    {
      mySession = session;
      myProcessingThread = processingThread;
      myThreadsTracker = threadsTracker;
    }

    public override bool Execute(DotnetDebuggerRequest.Pause arg)
    {
      var threadId = mySession.ThreadsManager.ActiveThread?.Id ?? mySession.ThreadsManager.Threads.FirstOrDefault()?.Id ?? myThreadsTracker.GetNativeThreads().FirstOrDefault();
      if (threadId == 0)
        return false;
      mySession.CorProcess.Stop(0).AssertSucceeded();
      myProcessingThread.AddSendStopEventToLLDB(mySession.GetExceptionDebugEventFromThread((uint)threadId, DebugExceptionCode.EXCEPTION_BREAKPOINT, true), true);
      mySession.SendStopNativeEventToIdea((uint)threadId);
      return true;
    }
  }
}
