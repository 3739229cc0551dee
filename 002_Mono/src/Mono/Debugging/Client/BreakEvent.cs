namespace Mono.Debugging.Client
{
  /// <summary>
  /// A place or an event where the debugged program may stop: a breakpoint or a catchpoint.
  /// </summary>
  public class BreakEvent
  {
    /// <summary>
    /// The thread to stop on when the event comes with none.
    /// </summary>
    public long ThreadIdToStop { get; set; }
  }
}
