using System.Collections.Generic;
using Mono.Debugging.Client.ManagedSymbols;
using Debugger.Common.PathResolution;
using JetBrains.Annotations;
using Microsoft.DiaSymReader;

namespace Mono.Debugging.ModuleSymbols.Internal {
  /// <summary>
  /// Adapts a managed symbol reader to IInternalSymbolsReader by forwarding every member unchanged,
  /// so results, nulls and exceptions are exactly those of the wrapped reader.
  /// </summary>
  internal class InternalSymbolsReader : IInternalSymbolsReader {
    [NotNull] private readonly IManagedSymbolReader myManagedSymbolReader;

    public InternalSymbolsReader([NotNull] IManagedSymbolReader managedSymbolReader) {
      myManagedSymbolReader = managedSymbolReader;
    }
    
    public IManagedSymbolMethod GetMethod(uint token) {
      return myManagedSymbolReader.GetMethod(token);
    }

    public IManagedSymbolDocument GetDocument(ISymbolUrl url) {
      return myManagedSymbolReader.GetDocument(url);
    }

    public IManagedSymbolDocument GetDocument(IUserDebugPath userPath) {
      return myManagedSymbolReader.GetDocument(userPath);
    }

    public T TryGetUnmanagedReader<T>() where T : class, ISymUnmanagedReader {
      return myManagedSymbolReader.TryGetUnmanagedReader<T>();
    }

    public IReadOnlyList<IManagedSymbolDocument> GetDocuments() {
      return myManagedSymbolReader.GetDocuments();
    }

    public SymbolsType SymbolsType => myManagedSymbolReader.SymbolsType;

    /// <summary>
    /// Edit-and-Continue deltas go straight to the wrapped reader; the returned flag reports
    /// whether it accepted the update.
    /// </summary>
    public bool TryUpdateReader(Debugger.Common.EnC.EnCDelta enCDelta) {
      return myManagedSymbolReader.TryUpdateReader(enCDelta);
    }

    public IPathResolutionManager PathResolutionManager => myManagedSymbolReader.PathResolutionManager;
  }
}
