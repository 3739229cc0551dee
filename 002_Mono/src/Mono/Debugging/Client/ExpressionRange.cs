namespace Mono.Debugging.Client
{
  /// <summary>
  /// The source span of an expression; the end column is the first one after it.
  /// </summary>
  public class ExpressionRange
  {
    public ExpressionRange(int startLine, int startColumn, int endLine, int endColumn)
    {
      StartLine = startLine;
      StartColumn = startColumn;
      EndLine = endLine;
      EndColumn = endColumn;
    }

    public int StartLine { get; }
    public int StartColumn { get; }
    public int EndLine { get; }
    public int EndColumn { get; }
  }
}
