/*
 * Caches debug data returned by a type-debug-info provider and indexes it three ways: by user
 * document path, by module MVID (one module provider each) and by debug-data instance (one symbol
 * reader each). Lookups consult the document cache first. When allowed, they then ask the
 * provider, and ContinueWithUpdateCache files each answer under every document it lists and adds
 * it to its module's provider before returning it. Each dictionary has its own recursive
 * reader-writer lock. The get-or-create paths take the read lock, then recheck under the write
 * lock, so concurrent callers end up sharing one instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Mono.Debugging.Client.ManagedSymbols;
using Mono.Debugging.Client.ManagedSymbols.PdbSymbols;
using Debugger.Common.PathResolution;
using Debugger.Common.Utils;
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Debug;
using JetBrains.Metadata.Utils.PE.Directories;
using JetBrains.Util;
using JetBrains.Util.Concurrency;
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Client.ManagedSymbols.PdbSymbols
{
  [DebuggerSessionComponent(
     typeof(IDebugDataProvider),
     typeof(IDebugDataProviderInternal))]
  public class DebugDataProvider : IDebugDataProviderInternal
  {
    private readonly Lifetime                                       myLifetime;
    /// <summary>
    /// Keys are compared with UserDebugPathEqualityComparer. Several document paths can map to the
    /// same ExtendedDebugData, because one entry is written for each document in the data.
    /// </summary>
    private readonly Dictionary<IUserDebugPath, ExtendedDebugData>  myDocumentDebugData = 
      new Dictionary<IUserDebugPath, ExtendedDebugData>(UserDebugPathEqualityComparer.Instance);
    private readonly ITypeDebugInfoProvider                         myProvider;
    private readonly IDebuggerSessionInternal                       mySession;
    /// <summary>
    /// Keyed by MVID alone, so the module path passed by whichever caller created the provider
    /// first is the one kept.
    /// </summary>
    private readonly Dictionary<Guid, IModuleDebugDataProviderInternal> myModuleDebugData;
    private readonly Dictionary<ExtendedDebugData, IManagedPdbSymbolReaderInternal> myReaders;
    private readonly ReaderWriterLockSlim myModuleProviderLock      = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
    private readonly ReaderWriterLockSlim myDocumentDebugDataLock   = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
    private readonly ReaderWriterLockSlim myReaderLock              = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

    [NotNull]
    public ILogger Logger { get; }

    public DebugDataProvider(Lifetime lifetime, [NotNull]ILogger logger, [NotNull]ITypeDebugInfoProvider provider, [NotNull] IDebuggerSessionInternal session)
    {
      Logger = logger;
      myLifetime = lifetime;
      myProvider = provider;
      myModuleDebugData = new Dictionary<Guid, IModuleDebugDataProviderInternal>();
      myReaders = new Dictionary<ExtendedDebugData, IManagedPdbSymbolReaderInternal>(ExtendedDebugData.EqualityComparer);
      mySession = session;
    }

    /// <summary>
    /// Returns null for a null, empty, relative or OS-invalid path before any provider is created.
    /// Otherwise the module provider for the MVID is created on first use.
    /// </summary>
    public IManagedSymbolReader GetSymbolReader(FileSystemPath modulePath, Guid mvid, bool canGetInfoFromHost)
    {
      if (FileSystemPathEx.IsNullOrEmpty(modulePath) || !modulePath.IsAbsolute || !modulePath.IsValidOnCurrentOS)
        return null;

      return GetModuleDebugDataProvider(modulePath, mvid).CreateSymbolReader(canGetInfoFromHost);
    }

    public bool HasProviderForModule(Guid mvid)
    {
      using (myModuleProviderLock.UsingReadLock())
      {
        return myModuleDebugData.TryGetValue(mvid, out _);
      }
    }

    public FileSystemPath TryGetModulePath(Guid mvid)
    {
      using (myModuleProviderLock.UsingReadLock())
      {
        return myModuleDebugData.TryGetValue(mvid, out var debugData) ? debugData.ModulePath : null;
      }
    }

    /// <summary>
    /// A cache hit is answered without contacting the host. On a miss, and only when allowed, the
    /// host is queried and the caller blocks on the task, with a failure's message logged as a
    /// warning.
    /// </summary>
    public Tuple<IManagedSymbolDocument, Guid> GetDocumentAndMvid(IUserDebugPath userPath, bool canGetInfoFromHost)
    {
      var extDebugData = GetDebugDataForDocumentFromCache(userPath);
      if (extDebugData != null)
      {
        // There is debug info.
        return TryGetManagedDocumentAndMvid(userPath, extDebugData);
      }
      else if (canGetInfoFromHost)
      {
        var task = GetTypeDebugInfoForDocument(userPath);
        var extData = task.GetTaskResult(e =>
        {
          Logger.Warn(e.Message);
        });
        
        // The host had no debug data for this document.
        if (extData == null)
          return null;

        return TryGetManagedDocumentAndMvid(userPath, extData);
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// Looks through the debug data the IDE has handed in first, and asks the IDE only for FromHost
    /// and a module the provider knows.
    /// </summary>
    public ExternalSymbol<DebugMethod>? GetMethod(Guid mvid, uint token, ExternalSymbols symbols)
    {
      var metadataToken = new MetadataToken(token);
      ExtendedDebugData data;
      using (myDocumentDebugDataLock.UsingReadLock())
      {
        // Scans every cached value linearly for matching MVID and a method with this token. The
        // same data can be visited once per document that maps to it.
        data = myDocumentDebugData.Values.FirstOrDefault(x => x.Mvid == mvid && x.DebugData.TryGetMethod(metadataToken) != null);
      }
      var modulePath = TryGetModulePath(mvid);
      // The host is asked only on a cache miss, for FromHost, and when a module provider already
      // exists for the MVID. That provider comes from GetSymbolReader or an earlier host answer.
      if (data == null && symbols == ExternalSymbols.FromHost && modulePath != null)
        data = GetTypeDebugInfoForToken(modulePath, token).GetTaskResult(e => Logger.Warn(e.Message));

      var method = data?.DebugData.TryGetMethod(metadataToken);
      return method == null ? (ExternalSymbol<DebugMethod>?) null : new ExternalSymbol<DebugMethod>(method, data);
    }

    public ExternalSymbol<DebugDocument>? GetDocument(IUserDebugPath userPath, ExternalSymbols symbols)
    {
      var data = GetDebugDataForDocumentFromCache(userPath);
      if (data == null && symbols == ExternalSymbols.FromHost)
        data = GetTypeDebugInfoForDocument(userPath).GetTaskResult(e => Logger.Warn(e.Message));

      // The document is looked up inside the data by the user path's Path string.
      var document = data?.DebugData.TryGetDocument(userPath.Path);
      return document == null ? (ExternalSymbol<DebugDocument>?) null : new ExternalSymbol<DebugDocument>(document, data);
    }

    public Task<ExtendedDebugData> GetTypeDebugInfoForToken(FileSystemPath modulePath, uint token)
    {
      var newTask = myProvider.GetTypeDebugInfoFromToken(modulePath, token);
      // Routing through ContinueWithUpdateCache means the result is cached before the returned
      // task completes.
      return ContinueWithUpdateCache(newTask);
    }

    public Task<ExtendedDebugData> GetTypeDebugInfoForDocument(IUserDebugPath userPath)
    {
      var newTask = myProvider.GetTypeDebugInfoFromDocument(userPath);
      return ContinueWithUpdateCache(newTask);
    }

    public ExtendedDebugData GetDebugDataForDocumentFromCache(IUserDebugPath userPath)
    {
      using (myDocumentDebugDataLock.UsingReadLock())
      {
        return myDocumentDebugData.TryGetValue(userPath, out var data) ? data : null;
      }
    }

    /// <summary>
    /// Keeps one ManagedPdbSymbolReader per debug-data instance, matched with
    /// ExtendedDebugData.EqualityComparer, so documents from the same data share a reader.
    /// </summary>
    public IManagedPdbSymbolReaderInternal GetInternalReader(ExtendedDebugData data)
    {
      IManagedPdbSymbolReaderInternal result;
      using (myReaderLock.UsingReadLock())
      {
        if (myReaders.TryGetValue(data, out result))
          return result;
      }
      using (myReaderLock.UsingWriteLock())
      {
        // Rechecks under the write lock because another thread may have added a reader between
        // releasing the read lock and acquiring the write lock.
        if (myReaders.TryGetValue(data, out result))
          return result;

        // Document URLs in the PDB are mapped to user paths through the session's path resolution
        // manager.
        result = new ManagedPdbSymbolReader(data.DebugData, data.Origin, DebugInfoType.PDB, null, url => mySession.PathResolutionManager.CreateUserPathFrom(url).Path);
        myReaders[data] = result;
        return result;
      }
    }

    private IModuleDebugDataProviderInternal GetModuleDebugDataProvider(FileSystemPath modulePath, Guid mvid)
    {
      IModuleDebugDataProviderInternal result;
      using (myModuleProviderLock.UsingReadLock())
      {
        if (myModuleDebugData.TryGetValue(mvid, out result))
          return result;
      }

      using (myModuleProviderLock.UsingWriteLock())
      {
        // Same double check as the reader cache, so each MVID gets exactly one provider.
        if (myModuleDebugData.TryGetValue(mvid, out result))
          return result;

        // The provider receives this instance so it can call back into the shared caches.
        result = new ModuleDebugDataProvider(modulePath, this, mySession);
        myModuleDebugData[mvid] = result;
        return result;
      }
    }

    private async Task<ExtendedDebugData> ContinueWithUpdateCache(Task<ExtendedDebugData> task)
    {
      var result = await task;
      // AddDocumentsToCache ignores null, and only non-null results are registered with their
      // module's provider under the result's own AssemblyPath and Mvid.
      AddDocumentsToCache(result);
      if (result != null)
        GetModuleDebugDataProvider(result.AssemblyPath, result.Mvid).AddDebugData(result);
      return result;
    }

    private void AddDocumentsToCache(ExtendedDebugData extData)
    {
      if (extData == null)
        return;

      using (myDocumentDebugDataLock.UsingWriteLock())
      {
        foreach (var debugDataDocument in extData.DebugData.Documents)
        {
          // A later answer covering the same document path overwrites the earlier entry.
          myDocumentDebugData[mySession.PathResolutionManager.CreateUserPathFrom(debugDataDocument.URL)] = extData;
        }
      }
    }

    private Tuple<IManagedSymbolDocument, Guid> TryGetManagedDocumentAndMvid(IUserDebugPath userPath, ExtendedDebugData extData)
    {
      // Builds a managed symbol URL for each document, tagged with the data's MVID, and takes the
      // first one the user path matches.
      var debugDataDocument = extData.DebugData.Documents.FirstOrDefault(x =>
        userPath.Match(mySession.PathResolutionManager.CreateManagedSymbolUrlFrom(x.URL, new SymbolModuleInfo(extData.Mvid))));

      if (debugDataDocument == null)
        return null;

      // Converts the matched document using the shared reader for this data and pairs it with the
      // data's MVID.
      return Tuple.Create((IManagedSymbolDocument)debugDataDocument.ToManagedPdbDocument(GetInternalReader(extData), extData.Origin), extData.Mvid);
    }
  }
}
