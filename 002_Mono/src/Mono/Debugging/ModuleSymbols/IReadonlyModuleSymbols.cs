using Debugger.Common;
using Debugger.Common.PathResolution;
using JetBrains.Annotations;
using Mono.Debugging.Client.ManagedSymbols;

namespace Mono.Debugging.ModuleSymbols
{
  /// <summary>
  /// Reads the symbols of a module.
  /// </summary>
  public interface IReadonlyModuleSymbols
  {
    /// <summary>
    /// The method from the sources the type allows. The IDE is asked for symbols only when
    /// canGetInfoFromHost is set or the module's external symbols are promoted.
    /// </summary>
    [CanBeNull]
    IManagedSymbolMethod GetMethod(uint token, SymbolsSourceType sourceType, bool canGetInfoFromHost);

    /// <summary>
    /// The document of the module's own symbols that the path names.
    /// </summary>
    [CanBeNull]
    IManagedSymbolDocument GetDocument([NotNull] IUserDebugPath userPath);
  }
}
