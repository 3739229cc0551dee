/*
 * Keeps two separate sets of suspended native threads, each as a descriptor from
 * MixedModeThreadsTracker: one for evaluations and one requested by LLDB. While an evaluation
 * suspension is active, a second suspend call does nothing, and a resume clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mono.Debugging.Win32.MixedMode;

public class NativeThreadsStateHolder
{
    private readonly MixedModeThreadsTracker myMixedModeThreadsTracker;

    /// <summary>
    /// Null means no evaluation suspension is active.
    /// </summary>
    private SuspendedThreadsDescriptor? mySuspendedForEvaluationThreadsDescriptor;

    /// <summary>
    /// Starts empty, then each SuspendThreads call replaces it with the whole set that LLDB wants
    /// suspended.
    /// </summary>
    private SuspendedThreadsDescriptor mySuspendedByLLDBRequestThreadsDescriptor;

    public NativeThreadsStateHolder(MixedModeThreadsTracker myMixedModeThreadsTracker)
    {
        this.myMixedModeThreadsTracker = myMixedModeThreadsTracker;
        mySuspendedByLLDBRequestThreadsDescriptor = new(Array.Empty<ThreadIdAndHandle>());
    }

    public void SuspendAllUserNativeThreadsForEvaluation()
    {
        if (mySuspendedForEvaluationThreadsDescriptor.HasValue) return;

        mySuspendedForEvaluationThreadsDescriptor = myMixedModeThreadsTracker.SuspendAllUserNativeThreads();
    }

    public void ResumeSuspendedNativeThreadsForEvaluation()
    {
        if (mySuspendedForEvaluationThreadsDescriptor.HasValue)
        {
            MixedModeThreadsTracker.RestoreUserNativeThreadsState(mySuspendedForEvaluationThreadsDescriptor.Value);
        }

        mySuspendedForEvaluationThreadsDescriptor = null;
    }

    /// <summary>
    /// Resumes previously suspended threads that are now in the keep-resumed list and leaves the
    /// other previously suspended threads as they are. It then suspends each current native thread
    /// that is neither kept resumed nor already suspended. Example: with {5,7} suspended before,
    /// keep {5} and native threads {5,7,9}, thread 5 is resumed, 7 stays suspended, 9 is suspended,
    /// and the new set is {7,9}.
    /// </summary>
    public void SuspendThreads(List<ulong> myThreadsToKeepResumed)
    {
        var threads = myMixedModeThreadsTracker.GetNativeThreads().ToList();

        var unmanagedThreadsToKeepResumed = mySuspendedByLLDBRequestThreadsDescriptor.SuspendedThreads
            .Where(x => myThreadsToKeepResumed.Contains((ulong)x.Id)).ToList();

        var unmanagedThreadsToKeepSuspended = mySuspendedByLLDBRequestThreadsDescriptor.SuspendedThreads
            .Except(unmanagedThreadsToKeepResumed).ToList();

        var managedThreadsToSuspend = threads
            .Where(x => !myThreadsToKeepResumed.Contains((ulong)x)
                    && unmanagedThreadsToKeepSuspended.All(thread => thread.Id != x))
            .ToList();

        MixedModeThreadsTracker.RestoreUserNativeThreadsState(new SuspendedThreadsDescriptor(unmanagedThreadsToKeepResumed));

        mySuspendedByLLDBRequestThreadsDescriptor = myMixedModeThreadsTracker.SuspendNativeThreads(managedThreadsToSuspend)
            .Plus(new SuspendedThreadsDescriptor(unmanagedThreadsToKeepSuspended));
    }
}
