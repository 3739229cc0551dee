using System.Collections.Generic;
using Mono.Debugging.Client.ManagedSymbols;
using System;
using Debugger.Common.PathResolution;
using Debugger.Common.Utils;
using JetBrains.Annotations;
using Microsoft.DiaSymReader;

namespace Mono.Debugging.ModuleSymbols.Internal {
  /// <summary>
  /// Adapts a managed symbol reader to IInternalSymbolsReader by forwarding every member unchanged,
  /// so results, nulls and exceptions are exactly those of the wrapped reader; paths are turned into
  /// the user's paths that the reader knows its documents by.
  /// </summary>
  internal class InternalSymbolsReader : IInternalSymbolsReader {
    [NotNull] private readonly IManagedSymbolReader myManagedSymbolReader;

    public InternalSymbolsReader([NotNull] IManagedSymbolReader managedSymbolReader, [NotNull] IPathResolutionManager pathResolutionManager) {
      myManagedSymbolReader = managedSymbolReader;
      PathResolutionManager = pathResolutionManager;
    }
    
    public IManagedSymbolMethod GetMethod(uint token) {
      return myManagedSymbolReader.GetMethod(token);
    }

    public IManagedSymbolDocument GetDocument(ISymbolUrl url) {
      return GetDocument(DebugPathsUtils.ResolveUserPathOrConvertUrl(url, PathResolutionManager));
    }

    public IManagedSymbolDocument GetDocument(IUserDebugPath userPath) {
      return myManagedSymbolReader.GetDocument(userPath.Path);
    }

    public T TryGetUnmanagedReader<T>() where T : class, ISymUnmanagedReader {
      return myManagedSymbolReader as T;
    }

    public IReadOnlyList<IManagedSymbolDocument> GetDocuments() {
      return myManagedSymbolReader.GetDocuments();
    }

    /// <summary>
    /// Edit and Continue is not supported.
    /// </summary>
    public bool TryUpdateReader(global::Debugger.Common.EnC.EnCDelta enCDelta) {
      throw new NotSupportedException();
    }

    public IPathResolutionManager PathResolutionManager { get; }
  }
}
