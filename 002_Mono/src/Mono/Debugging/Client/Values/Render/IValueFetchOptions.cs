namespace Mono.Debugging.Client.Values.Render
{
  /// <summary>
  /// How values are read from the debugged program.
  /// </summary>
  public interface IValueFetchOptions
  {
  }
}
