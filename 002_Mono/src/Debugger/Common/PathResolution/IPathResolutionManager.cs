using JetBrains.Annotations;

namespace Debugger.Common.PathResolution
{
  /// <summary>
  /// Translates between source paths in the symbols and on the user's machine.
  /// </summary>
  public interface IPathResolutionManager
  {
    [NotNull]
    IUserDebugPath CreateUserPathFrom([NotNull] string path);

    [NotNull]
    ISymbolUrl CreateManagedSymbolUrlFrom([NotNull] string url, [NotNull] SymbolModuleInfo module);
  }
}
