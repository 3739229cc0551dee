namespace Mono.Debugging.Threading
{
  /// <summary>
  /// Runs the session's work on its main thread, in order.
  /// </summary>
  public interface IQueuedTasks
  {
  }
}
