namespace Mono.Debugging.Client.Breakpoints
{
  /// <summary>
  /// Stops the program when a method of a type is entered.
  /// </summary>
  public class MethodBreakpoint : BreakEvent
  {
  }
}
