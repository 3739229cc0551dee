/*
 * Tracks the debuggee's native threads from Win32 create and exit debug events, keyed by thread id
 * and storing the thread handle. It suspends and resumes those threads with SuspendThread and
 * ResumeThread. RefreshUserNativeThreads drops the threads the runtime reports as its own, plus
 * the runtime's helper thread, so after a refresh the map holds only threads the runtime does not
 * know. A suspend returns a descriptor listing exactly the threads it suspended, and restoring
 * that descriptor resumes each of them once. Every instance member asserts that it runs on the
 * session's main thread, because the dictionary has no locking of its own.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using JetBrains.Collections;
using JetBrains.Diagnostics;
using JetBrains.Interop.WinApi;
using JetBrains.Util;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Win32.Threads;

namespace Mono.Debugging.Win32.MixedMode;

public class MixedModeThreadsTracker
{
    private CorDebuggerSession mySession;
    private readonly ILogger myLogger;
    /// <summary>
    /// Maps thread id to thread handle. Entries come from CREATE_THREAD events and leave on exit or
    /// during a refresh.
    /// </summary>
    private readonly Dictionary<long, nuint> myPossiblyNativeThreads;

    // This is a special native thread that the runtime sometimes creates.
    // We don't want to suspend it, or we risk a deadlock.
    private bool myDebuggerHelperThreadRemoved;

    public MixedModeThreadsTracker(CorDebuggerSession session, ILogger logger)
    {
        mySession = session;
        myLogger = logger;
        myPossiblyNativeThreads = new Dictionary<long, nuint>();
    }

    public unsafe void OnThreadsChange(DEBUG_EVENT @event)
    {
        mySession.QueuedTasks.AssertMainThread();

        switch ((Constants.DebugEventCode)@event.dwDebugEventCode)
        {
            case Constants.DebugEventCode.CREATE_THREAD_DEBUG_EVENT:
                // Add throws if the id is already present, so a second create event for the same
                // id fails.
                myPossiblyNativeThreads.Add(@event.dwThreadId, (nuint)@event.u.CreateThread.hThread);
                break;
            case Constants.DebugEventCode.EXIT_THREAD_DEBUG_EVENT:
                nuint _;
                myPossiblyNativeThreads.Remove(@event.dwThreadId, out _);
                break;
            default:
                // Only create and exit events are expected here, and any other code throws.
                throw new ArgumentOutOfRangeException();
        }
    }

    public SuspendedThreadsDescriptor SuspendAllUserNativeThreads()
    {
        mySession.QueuedTasks.AssertMainThread();

        RefreshUserNativeThreads();

        return SuspendNativeThreads();
    }

    public unsafe SuspendedThreadsDescriptor SuspendNativeThreads([CanBeNull] IList<long> threadIds = null)
    {
        mySession.QueuedTasks.AssertMainThread();

        List<ThreadIdAndHandle> suspendedThreads = new();

        var threadsForDebugSession = myPossiblyNativeThreads;

        foreach ((long threadId, nuint threadHandle) in threadsForDebugSession)
        {
            // A null list means every tracked thread; otherwise ids missing from the list are
            // skipped.
            if (threadIds != null && !threadIds.Contains(threadId))
            {
                continue;
            }

            // SuspendThread returns the previous suspend count, or uint.MaxValue on failure; every
            // thread suspended here is recorded, so that it gets one resume on restore.
            uint suspendCountResult = Kernel32Dll.SuspendThread((void*)threadHandle);
            if (suspendCountResult == uint.MaxValue)
            {
                if (Marshal.GetLastWin32Error() == WinError.ERROR_ACCESS_DENIED)
                {
                    myLogger.Warn($"Could not suspend thread {threadId}, access denied. Consider this thread is exiting and continue suspending other threads.");
                    continue;
                }

                // On any other failure, the threads already suspended in this call are resumed
                // before the throw, so none are left suspended.
                RestoreUserNativeThreadsState(new SuspendedThreadsDescriptor(suspendedThreads));
                throw new InvalidOperationException("Could not suspend thread");
            }

            suspendedThreads.Add(new ThreadIdAndHandle(threadId, threadHandle));
        }

        myLogger.Trace($"Native threads suspended: ({string.Join(", ", suspendedThreads.Select(x => x.Id))}), all threads ({string.Join(", ", threadsForDebugSession.Select(x => x.Key))})");

        return new SuspendedThreadsDescriptor(suspendedThreads);
    }

    public static unsafe void RestoreUserNativeThreadsState(SuspendedThreadsDescriptor descriptor)
    {
        foreach ((long id, nuint handle) in descriptor.SuspendedThreads)
            Kernel32Dll.ResumeThread((void*)handle);
    }

    public IEnumerable<long> GetNativeThreads()
    {
        mySession.QueuedTasks.AssertMainThread();

        RefreshUserNativeThreads();

        return myPossiblyNativeThreads.Select(x => x.Key);
    }

    private void RefreshUserNativeThreads()
    {
        if (!myDebuggerHelperThreadRemoved && mySession.IsManagedRuntimeLoaded)
        {
            mySession.CorProcess.GetHelperThreadID(out int helperThreadId);
            // Remove returns false when the id is not tracked, so the helper-thread lookup repeats
            // on later refreshes until one removal succeeds.
            myDebuggerHelperThreadRemoved = myPossiblyNativeThreads.Remove(helperThreadId);
        }

        foreach (var corThread in mySession.ThreadsManager.Threads)
        {
            myPossiblyNativeThreads.Remove(corThread.Id, out _);
        }
    }
}
