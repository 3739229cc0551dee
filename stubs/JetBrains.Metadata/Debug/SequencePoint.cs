// Replacement for JetBrains.Metadata's SequencePoint: an IL offset and the source span it starts.
namespace JetBrains.Metadata.Debug
{
  public class SequencePoint
  {
    public SequencePoint(int documentIndex, int ilOffset, int startLine, int startColumn, int endLine, int endColumn, bool isHidden)
    {
      DocumentIndex = documentIndex;
      IlOffset = ilOffset;
      StartLine = startLine;
      StartColumn = startColumn;
      EndLine = endLine;
      EndColumn = endColumn;
      IsHidden = isHidden;
    }

    public int DocumentIndex { get; }
    public int IlOffset { get; }

    /// <summary>
    /// Lines and columns count from 1. The end line is the last line of the span; the end column is
    /// the first column after it.
    /// </summary>
    public int StartLine { get; }
    public int StartColumn { get; }
    public int EndLine { get; }
    public int EndColumn { get; }

    public bool IsHidden { get; }
  }
}
