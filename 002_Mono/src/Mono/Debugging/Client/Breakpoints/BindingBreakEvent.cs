namespace Mono.Debugging.Client.Breakpoints
{
  /// <summary>
  /// One binding of a break event in the debugged program, as the backend made it.
  /// </summary>
  public abstract class BindingBreakEvent
  {
  }
}
