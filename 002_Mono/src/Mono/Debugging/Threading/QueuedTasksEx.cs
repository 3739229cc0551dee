namespace Mono.Debugging.Threading
{
  public static class QueuedTasksEx
  {
    /// <summary>
    /// Wakes the thread that waits in WaitFor, so it checks its condition again.
    /// </summary>
    public static void ForcePumperThreadCheckCondition(IQueuedTasks queuedTasks)
    {
      queuedTasks.CheckCondition();
    }
  }
}
