using JetBrains.Annotations;

namespace Mono.Debugging.Client
{
  /// <summary>
  /// A place in a source file.
  /// </summary>
  public class SourceLocation
  {
    public SourceLocation([NotNull] string methodName, [CanBeNull] string fileName, int line)
    {
      MethodName = methodName;
      FileName = fileName;
      Line = line;
    }

    [NotNull]
    public string MethodName { get; }

    /// <summary>
    /// Null where the symbols give no source.
    /// </summary>
    [CanBeNull]
    public string FileName { get; }

    public int Line { get; }

    public override string ToString() => $"{FileName}:{Line} ({MethodName})";
  }
}
