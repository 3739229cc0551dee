using JetBrains.Annotations;
using JetBrains.Util;

namespace Debugger.Common.PathResolution
{
  /// <summary>
  /// A source path as the user's machine knows it.
  /// </summary>
  public interface IUserDebugPath
  {
    [NotNull]
    FileSystemPath Path { get; }

    /// <summary>
    /// Whether the path in the symbols names this file.
    /// </summary>
    bool Match([NotNull] ISymbolUrl url);

    /// <summary>
    /// Whether a path as the running program writes it names this file.
    /// </summary>
    bool Match([NotNull] string symbolPath);

    [NotNull]
    ShortName ShortName { get; }
  }
}
