using JetBrains.Annotations;

namespace Debugger.Common.PathResolution
{
  /// <summary>
  /// A source path as the symbols of a module write it.
  /// </summary>
  public interface ISymbolUrl
  {
    [NotNull]
    string Url { get; }

    /// <summary>
    /// Whether a path as the running program writes it is this one.
    /// </summary>
    bool Match([NotNull] string symbolPath);

    [NotNull]
    ShortName ShortName { get; }
  }
}
