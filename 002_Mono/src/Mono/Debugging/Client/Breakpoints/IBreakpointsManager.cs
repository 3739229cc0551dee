namespace Mono.Debugging.Client.Breakpoints
{
  /// <summary>
  /// Holds the break events of a session.
  /// </summary>
  public interface IBreakpointsManager
  {
  }
}
