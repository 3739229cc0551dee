namespace Mono.Debugging.Win32.MixedMode
{
  public partial class MixedModeEventsProcessingThread
  {
    /// <summary>
    /// An event of the processing thread's queue.
    /// </summary>
    private interface IEvent
    {
    }
  }
}
