using JetBrains.Annotations;

namespace Mono.Debugging.Client
{
  /// <summary>
  /// A call in the source of a statement, as the IDE finds it: the called member's metadata name,
  /// the call's text and where its short presentation starts and ends in the document.
  /// </summary>
  public class ExpressionCallSite
  {
    public ExpressionCallSite([NotNull] string metadataName, [NotNull] string expressionText,
      int shortPresentationStartOffset, int shortPresentationEndOffset)
    {
      MetadataName = metadataName;
      ExpressionText = expressionText;
      ShortPresentationStartOffset = shortPresentationStartOffset;
      ShortPresentationEndOffset = shortPresentationEndOffset;
    }

    [NotNull]
    public string MetadataName { get; }

    [NotNull]
    public string ExpressionText { get; }

    public int ShortPresentationStartOffset { get; }

    public int ShortPresentationEndOffset { get; }
  }
}
