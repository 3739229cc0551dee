namespace Mono.Debugging.Client.Values.Render
{
  /// <summary>
  /// Writes the expression that reaches a value.
  /// </summary>
  public interface IValuePathExpressionRenderer
  {
  }
}
