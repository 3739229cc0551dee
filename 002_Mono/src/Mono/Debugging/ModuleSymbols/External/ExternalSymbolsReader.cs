/*
 * Answers symbol lookups for one module, identified by its MVID, by asking an IDebugDataProvider
 * for symbols of a fixed ExternalSymbols kind. Each method or document found is wrapped in a new
 * managed PDB reader over its debug data. A lookup that finds data also raises SymbolsLoaded with
 * the PDB path and origin. Document lookups resolve URLs to user paths first and drop documents
 * whose MVID differs from this module's.
 */
using System;
using System.Collections.Generic;
using Debugger.Common;
using Mono.Debugging.Client.ManagedSymbols;
using Mono.Debugging.Client.ManagedSymbols.PdbSymbols;
using Debugger.Common.PathResolution;
using Debugger.Common.Utils;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Debug;
using JetBrains.Metadata.Utils.PE.Directories;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Microsoft.DiaSymReader;

namespace Mono.Debugging.ModuleSymbols.External {
  internal class ExternalSymbolsReader : ISymbolsReader {
    /// <summary>
    /// Fires on every successful lookup, not once per PDB, so subscribers may see the same path
    /// repeatedly.
    /// </summary>
    [NotNull] private readonly Signal<LoadedSymbols> mySymbolsLoadedSignal = new Signal<LoadedSymbols>();
    [NotNull] public ISource<LoadedSymbols> SymbolsLoaded => mySymbolsLoadedSignal;

    private readonly Lifetime myLifetime;
    private readonly Guid myMvid;
    private readonly ExternalSymbols mySymbolsType;
    [NotNull] private readonly IDebugDataProvider myProvider;
    [NotNull] private readonly ILogger myLogger = Logger.GetLogger<ExternalSymbolsReader>();

    public ExternalSymbolsReader(Lifetime lifetime, Guid mvid, ExternalSymbols symbolsType, [NotNull] IDebugDataProvider provider,
                                 [NotNull] IPathResolutionManager pathResolutionManager) {
      myLifetime = lifetime;
      myMvid = mvid;
      mySymbolsType = symbolsType;
      myProvider = provider;
      PathResolutionManager = pathResolutionManager;
    }

    /// <summary>
    /// The provider is given this module's MVID and the token; a null answer returns null without
    /// firing the signal.
    /// </summary>
    public IManagedSymbolMethod GetMethod(uint token) {
      var method = myProvider.GetMethod(myMvid, token, mySymbolsType);
      if (method is null)
        return null;

      var extendedDebugData = method.Value.ExtendedDebugData;
      var debugMethod = method.Value.Symbol;
      FireSymbolsLoaded(extendedDebugData);
      return new ManagedPdbSymbolMethod(debugMethod, CreateReader(extendedDebugData));
    }

    public IManagedSymbolDocument GetDocument(ISymbolUrl url) {
      // Reuses the user-path overload, so both overloads share the same MVID filtering.
      var userPath = DebugPathsUtils.ResolveUserPathOrConvertUrl(url, PathResolutionManager);
      return GetDocument(userPath);
    }

    public IManagedSymbolDocument GetDocument(IUserDebugPath userPath) {
      var document =  myProvider.GetDocument(userPath, mySymbolsType);
      if (document == null)
        return null;
      
      // The provider is asked by path and symbol kind only, so a match may come from another
      // module; it is discarded before the signal fires.
      if (!SymbolBelongsToMyModule(document.Value)) return null; 
        
      var extendedDebugData = document.Value.ExtendedDebugData;
      var debugDocument = document.Value.Symbol;
      FireSymbolsLoaded(extendedDebugData);
      return debugDocument.ToManagedPdbDocument(CreateReader(extendedDebugData), extendedDebugData.Origin);
    }

    public IReadOnlyList<IManagedSymbolDocument> GetDocuments() {
      throw new NotImplementedException();
    }

    public T TryGetUnmanagedReader<T>() where T : class, ISymUnmanagedReader => null;

    [NotNull]
    private IManagedPdbSymbolReaderInternal CreateReader(ExtendedDebugData data) {
      // A fresh reader is built per lookup; symbol URLs inside it become user path strings through
      // the same resolution manager.
      return new ManagedPdbSymbolReader(data.DebugData, data.Origin, DebugInfoType.DCMD, null,
                                        url => PathResolutionManager.CreateUserPathFrom(url).Path);
    }
    
    private bool SymbolBelongsToMyModule(ExternalSymbol<DebugDocument> externalSymbol) {
      var mvid = externalSymbol.ExtendedDebugData.Mvid;
      return myMvid == mvid;
    }

    private void FireSymbolsLoaded(ExtendedDebugData extendedDebugData) {
      mySymbolsLoadedSignal.Fire(new LoadedSymbols(extendedDebugData.DebugData.OriginalPdbFilePath, extendedDebugData.Origin));
    }

    public IPathResolutionManager PathResolutionManager { get; }
  }
}
