using Debugger.Common.PathResolution;
using JetBrains.Annotations;
using Mono.Debugging.Client.ManagedSymbols;

namespace Mono.Debugging.ModuleSymbols
{
  /// <summary>
  /// One source of a module's symbols.
  /// </summary>
  public interface ISymbolsReader
  {
    [CanBeNull]
    IManagedSymbolMethod GetMethod(uint token);

    [CanBeNull]
    IManagedSymbolDocument GetDocument([NotNull] IUserDebugPath userPath);
  }
}
