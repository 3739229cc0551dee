namespace Mono.Debugging.Client.Breakpoints
{
  /// <summary>
  /// Whether a break event is bound in the debugged program.
  /// </summary>
  public enum BreakEventStatus
  {
    Disconnected,
    NotBound,
    Bound
  }
}
