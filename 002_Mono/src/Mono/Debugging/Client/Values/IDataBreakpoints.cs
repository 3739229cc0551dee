namespace Mono.Debugging.Client.Values
{
  /// <summary>
  /// Sets and removes the data breakpoints of a session.
  /// </summary>
  public interface IDataBreakpoints
  {
  }
}
