/*
 * Accepts the DebugActiveProcess request once and throws on any later one. It then forces the
 * session's queued-task pumper to check its condition again. RequestReceived reports whether the
 * request has arrived.
 */
using System;
using System.Threading;
using Mono.Debugging.Threading;

namespace Mono.Debugging.Win32.MixedMode.LLDBCommands;

public class DebugActiveProcessLLDBCommand : LLDBHelperCommandBase<DotnetDebuggerRequest.DebugActiveProcess, bool>
{
    private CorDebuggerSession mySession;
    
    /// <summary>
    /// Holds 0 until the first request arrives, then 1, and is read and written only through
    /// Interlocked.
    /// </summary>
    private long myDebugActiveProcessRequestReceived;

    public DebugActiveProcessLLDBCommand(CorDebuggerSession session)
    {
        mySession = session;
    }

    public override bool Execute(DotnetDebuggerRequest.DebugActiveProcess arg)
    {
        if (Interlocked.CompareExchange(ref myDebugActiveProcessRequestReceived, 1L, 0L) != 0L)
        {
            throw new InvalidOperationException("Don't expect to have received more than one DebugActiveProcess requests");
        }

        QueuedTasksEx.ForcePumperThreadCheckCondition(mySession.QueuedTasks);
        return true;
    }

    public bool RequestReceived()
    {
        return Interlocked.Read(ref myDebugActiveProcessRequestReceived) == 1L;
    }

    public override bool RequiresMainThread => false;
}
