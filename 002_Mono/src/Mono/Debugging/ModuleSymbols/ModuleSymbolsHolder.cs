using Debugger.Common;
using JetBrains.Annotations;
using Mono.Debugging.Client.ManagedSymbols;

namespace Mono.Debugging.ModuleSymbols
{
  /// <summary>
  /// The symbol readers of one module: its own symbols, read from its PDB, and the external symbols
  /// the IDE hands in. The module's own are read first unless the external ones are promoted.
  /// </summary>
  public class ModuleSymbolsHolder : IModuleSymbols
  {
    [CanBeNull] private readonly IInternalSymbolsReader myInternalReader;
    [NotNull] private readonly ISymbolsReader myExternalReader;
    private volatile bool myExternalPromoted;

    public ModuleSymbolsHolder([CanBeNull] IInternalSymbolsReader internalReader, [NotNull] ISymbolsReader externalReader)
    {
      myInternalReader = internalReader;
      myExternalReader = externalReader;
    }

    public IManagedSymbolMethod GetMethod(uint token, SymbolsSourceType sourceType, bool canGetInfoFromHost)
    {
      var promoted = myExternalPromoted;
      var external = (sourceType & SymbolsSourceType.ExternalSourceDebug) != 0 && (canGetInfoFromHost || promoted) ? myExternalReader : null;
      var own = (sourceType & SymbolsSourceType.Clr) != 0 ? myInternalReader : null;
      return promoted
        ? external?.GetMethod(token) ?? own?.GetMethod(token)
        : own?.GetMethod(token) ?? external?.GetMethod(token);
    }

    public void PromoteExternalSymbols()
    {
      myExternalPromoted = true;
    }

    public void DemoteExternalSymbols()
    {
      myExternalPromoted = false;
    }
  }
}
