/*
 * Presents a module debug data provider as an IManagedSymbolReader. It forwards method and
 * document lookups with the host flag fixed at construction. A document URL is first turned into a
 * user path by the path resolution manager. Dispose does nothing, so it neither clears nor
 * disposes the provider.
 */
using Debugger.Common.PathResolution;
using JetBrains.Annotations;
using JetBrains.Util;

namespace Mono.Debugging.Client.ManagedSymbols.PdbSymbols
{
  public class SymbolReaderWrapper : IManagedSymbolReader
  {
    private readonly IModuleDebugDataProviderInternal myProvider;
    private readonly IPathResolutionManager myPathResolutionManager;
    private readonly bool myCanGetInfoFromHost;

    public SymbolReaderWrapper([NotNull] IModuleDebugDataProviderInternal provider, [NotNull] IPathResolutionManager pathResolutionManager, bool canGetInfoFromHost)
    {
      myProvider = provider;
      myPathResolutionManager = pathResolutionManager;
      myCanGetInfoFromHost = canGetInfoFromHost;
    }


    public IManagedSymbolMethod GetMethod(uint token) => myProvider.GetMethod(token, myCanGetInfoFromHost);

    /// <summary>
    /// The user path is built from the URL's full path string.
    /// </summary>
    public IManagedSymbolDocument GetDocument(FileSystemPath url) => myProvider.GetDocument(myPathResolutionManager.CreateUserPathFrom(url.FullPath), myCanGetInfoFromHost);

    public IManagedSymbolDocument[] GetDocuments() => myProvider.GetDocuments();

    public void Dispose()
    {}
  }
}
