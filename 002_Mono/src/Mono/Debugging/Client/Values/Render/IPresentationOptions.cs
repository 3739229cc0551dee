namespace Mono.Debugging.Client.Values.Render
{
  /// <summary>
  /// How values are fetched and shown.
  /// </summary>
  public interface IPresentationOptions : IValueFetchOptions
  {
  }
}
