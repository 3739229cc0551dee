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
  }
}
