namespace Mono.Debugging.Client.Values
{
  /// <summary>
  /// Stops the program when a value in memory changes.
  /// </summary>
  public class DataBreakpoint : BreakEvent
  {
  }
}
