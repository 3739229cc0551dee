/*
 * Handles a request to continue from a debug event. It first checks the continue status. It then
 * asks the events processing thread to continue, applying any pending thread-state change from the
 * shared SetThreadStateLLDBCommand first. When that command is inactive, the continue is queued at
 * once. When it needs handling, one task on the session's main thread runs the handling, the
 * scheduled continue, the queued continue and the reset, and the caller blocks until that task
 * signals. Otherwise the pending state is reset before the continue is queued.
 */
#nullable enable
using System;
using System.Threading;
using JetBrains.Interop.WinApi;

namespace Mono.Debugging.Win32.MixedMode.LLDBCommands;

public class ContinueDebugEventLLDBCommand : LLDBHelperCommandBase<DotnetDebuggerRequest.ContinueDebugEvent, bool>
{
    private CorDebuggerSession mySession;
    private MixedModeEventsProcessingThread mySessionProcessThread;
    private SetThreadStateLLDBCommand? mySetThreadStateLLDBCommand;

    public ContinueDebugEventLLDBCommand(
        CorDebuggerSession session,
        MixedModeEventsProcessingThread processingThread,
        SetThreadStateLLDBCommand setThreadStateLLDBCommand)
    {
        mySession = session;
        mySessionProcessThread = processingThread;
        mySetThreadStateLLDBCommand = setThreadStateLLDBCommand;
    }

    public override bool Execute(DotnetDebuggerRequest.ContinueDebugEvent arg)
    {
        var status = arg.ContinueStatus;
        // Only these two statuses are accepted, and any other value throws before any state
        // changes.
        if (status != Constants.DebugContinueStatus.DBG_CONTINUE
            && status != Constants.DebugContinueStatus.DBG_EXCEPTION_NOT_HANDLED)
        {
            throw new ArgumentException($"{nameof(DotnetDebuggerRequest.ContinueDebugEvent.ContinueStatus)} must be {nameof(Constants.DebugContinueStatus.DBG_CONTINUE)} or {nameof(Constants.DebugContinueStatus.DBG_EXCEPTION_NOT_HANDLED)}");
        }
                
        if (mySetThreadStateLLDBCommand!.IsNotActive())
        {
            mySessionProcessThread.AddLLDBContinueFromDebugEvent();
            return true;
        }
                        
        if (mySetThreadStateLLDBCommand.NeedsHandling())
        {
            // The event is disposed when Execute returns, and that happens only after WaitOne sees
            // the task's Set.
            using var finished = new ManualResetEvent(false);
            mySession.QueuedTasks.QueueRuntimeEventToMainThread("ContinueDebugEventLLDBCommand", () =>
            {
                mySetThreadStateLLDBCommand.Handle();
                CorMixedModeUtils.AsCor(mySession.MixedModeHost).ContinueScheduled();
                mySessionProcessThread.AddLLDBContinueFromDebugEvent();
                mySetThreadStateLLDBCommand.Reset();
                finished.Set();
            });

            finished.WaitOne();
        }
        else
        {
            mySetThreadStateLLDBCommand.Reset();
            mySessionProcessThread.AddLLDBContinueFromDebugEvent();
        }
        return true;
    }

    public override bool RequiresMainThread => false;
}
