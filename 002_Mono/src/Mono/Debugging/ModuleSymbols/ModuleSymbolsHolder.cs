using Debugger.Common;
using Debugger.Common.PathResolution;
using JetBrains.Annotations;
using Mono.Debugging.Client.ManagedSymbols;

namespace Mono.Debugging.ModuleSymbols
{
  /// <summary>
  /// The symbol readers of one module: its own symbols, read from its PDB (or, for a module without
  /// one, from where the backend finds them), and the external symbols
  /// the IDE hands in. The module's own are read first unless the external ones are promoted.
  /// </summary>
  public class ModuleSymbolsHolder : IModuleSymbols
  {
    [CanBeNull] private readonly ISymbolsReader myInternalReader;
    [NotNull] private readonly ISymbolsReader myExternalReader;
    private volatile bool myExternalPromoted;

    public ModuleSymbolsHolder([CanBeNull] ISymbolsReader internalReader, [NotNull] ISymbolsReader externalReader)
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

    public IManagedSymbolDocument GetDocument(IUserDebugPath userPath)
    {
      return myInternalReader?.GetDocument(userPath);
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
