using System;
using System.Collections.Concurrent;
using Debugger.Common.PathResolution;
using JetBrains.Annotations;
using JetBrains.Lifetimes;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.ManagedSymbols;
using Mono.Debugging.ModuleSymbols.External;
using Mono.Debugging.ModuleSymbols.Internal;

namespace Mono.Debugging.ModuleSymbols
{
  /// <summary>
  /// The symbols of each module of a session, made once a module: the reader of its PDB (beside the
  /// module's file, or embedded in it; else the one the backend gives) and the reader of the IDE's
  /// debug data for it.
  /// </summary>
  [DebuggerSessionComponent]
  public class SessionModuleSymbols
  {
    private readonly ConcurrentDictionary<Guid, IModuleSymbols> myModules = new ConcurrentDictionary<Guid, IModuleSymbols>();
    private readonly Lifetime myLifetime;
    private readonly IManagedSymbolReaderFactory mySymbolReaderFactory;
    private readonly IDebugDataProvider myDebugDataProvider;
    private readonly IPathResolutionManager myPathResolutionManager;

    public SessionModuleSymbols(Lifetime lifetime, [NotNull] IManagedSymbolReaderFactory symbolReaderFactory,
                                [NotNull] IDebugDataProvider debugDataProvider, [NotNull] IPathResolutionManager pathResolutionManager)
    {
      myLifetime = lifetime;
      mySymbolReaderFactory = symbolReaderFactory;
      myDebugDataProvider = debugDataProvider;
      myPathResolutionManager = pathResolutionManager;
    }

    [NotNull]
    public IModuleSymbols GetOrCreate([NotNull] FileSystemPath modulePath, Guid mvid,
                                      [CanBeNull] Func<ISymbolsReader> createReaderWithoutPdb = null)
    {
      return myModules.GetOrAdd(mvid, _ =>
      {
        var reader = mySymbolReaderFactory.CreateManagedSymbolReader(modulePath, DebugSymbolsKind.Any);
        // The provider asks the IDE only for the modules it knows: this one becomes known here.
        myDebugDataProvider.GetSymbolReader(modulePath, mvid, false);
        return new ModuleSymbolsHolder(reader == null ? createReaderWithoutPdb?.Invoke() : new InternalSymbolsReader(reader, myPathResolutionManager),
          new ExternalSymbolsReader(myLifetime, mvid, ExternalSymbols.FromHost, myDebugDataProvider, myPathResolutionManager));
      });
    }
  }
}
