namespace Mono.Debugging.Client.Breakpoints
{
  /// <summary>
  /// Stops the program when an exception of a type is thrown.
  /// </summary>
  public class Catchpoint : BreakEvent
  {
  }
}
