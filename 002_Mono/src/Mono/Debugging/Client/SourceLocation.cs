namespace Mono.Debugging.Client
{
  /// <summary>
  /// A place in a source file.
  /// </summary>
  public class SourceLocation
  {
  }
}
