namespace Mono.Debugging.Client.Values
{
  /// <summary>
  /// A value of the debugged program as the user sees it.
  /// </summary>
  public interface IValue
  {
  }
}
