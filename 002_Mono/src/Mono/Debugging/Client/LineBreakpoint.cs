namespace Mono.Debugging.Client
{
  /// <summary>
  /// Stops the program at a line of a source file.
  /// </summary>
  public class LineBreakpoint : BreakEvent
  {
  }
}
