using System;

namespace Mono.Debugging.Threading
{
  /// <summary>
  /// Runs the session's work on its main thread, in order.
  /// </summary>
  public interface IQueuedTasks
  {
    void QueueRuntimeEventToMainThread(string description, Action action);

    /// <summary>
    /// Throws when called on another thread than the main one.
    /// </summary>
    void AssertMainThread();

    /// <summary>
    /// Waits until condition holds, at most timeout; on the main thread, queued tasks run meanwhile.
    /// The condition is checked again after each task and on CheckCondition. False on timeout.
    /// </summary>
    bool WaitFor(Func<bool> condition, TimeSpan timeout, QueuedDebuggerTaskType taskType);

    /// <summary>
    /// Makes a waiting WaitFor check its condition again.
    /// </summary>
    void CheckCondition();
  }
}
