/*
 * Serves symbol methods and documents for one module from a set of debug data blocks, filling that
 * set on demand. A lookup first searches the stored blocks. Documents may also come from the
 * provider's per-document cache. When the caller allows host access, a miss fetches data from the
 * host, stores it and searches that block. The set is shared and guarded by a reader-writer lock,
 * and failed host fetches raise an error notification on the session.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Mono.Debugging.Client.ManagedSymbols;
using Mono.Debugging.Client.ManagedSymbols.PdbSymbols;
using Debugger.Common.PathResolution;
using Debugger.Common.Utils;
using JetBrains.Annotations;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Debug;
using JetBrains.Metadata.Utils;
using JetBrains.Util;
using JetBrains.Util.Concurrency;
using Mono.Debugging.Client.Events;

namespace Mono.Debugging.Client.ManagedSymbols.PdbSymbols
{
  public class ModuleDebugDataProvider : IModuleDebugDataProviderInternal
  {
    [NotNull]
    private readonly IDebugDataProviderInternal myProvider;
    [NotNull]
    private readonly IDebuggerSessionInternal mySession;

    public FileSystemPath ModulePath { get; }

    /// <summary>
    /// Blocks are deduplicated by ExtendedDebugData.EqualityComparer, so adding an equal block
    /// again leaves the set unchanged and repeated fetches don't grow it.
    /// </summary>
    [NotNull]
    private readonly HashSet<ExtendedDebugData> myDebugDatas = new HashSet<ExtendedDebugData>(ExtendedDebugData.EqualityComparer);

    /// <summary>
    /// Recursion is allowed, but a thread holding the read lock still can't take the write lock.
    /// For that reason AddDebugData is only called after every read section has ended.
    /// </summary>
    [NotNull]
    private readonly ReaderWriterLockSlim myDebugDataLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

    public ModuleDebugDataProvider([NotNull] FileSystemPath modulePath, [NotNull] IDebugDataProviderInternal provider, [NotNull] IDebuggerSessionInternal session)
    {
      ModulePath = modulePath;
      myProvider = provider;
      mySession = session;
    }

    public IManagedSymbolReader CreateSymbolReader(bool canGetInfoFromHost) =>
      new SymbolReaderWrapper(this, mySession.PathResolutionManager, canGetInfoFromHost);

    /// <summary>
    /// Example: if a stored block has the token, the method returns at once. Otherwise, with
    /// canGetInfoFromHost false the result is null. With it true, the host block is stored even if
    /// it lacks the token, and the result is then null.
    /// </summary>
    public IManagedSymbolMethod GetMethod(uint token, bool canGetInfoFromHost)
    {
      IManagedSymbolMethod cachedMethod = TryGetMethodFromCache(token);

      if (cachedMethod != null)
        return cachedMethod;

      if (!canGetInfoFromHost)
        return null;

      ExtendedDebugData data = TryGetDebugDataFromHost(token);

      if (data == null)
        return null;

      AddDebugData(data);

      return TryGetManagedMethod(data, new MetadataToken(token));
    }

    /// <summary>
    /// Same order as GetMethod, except that the cache step also consults the provider's document
    /// cache, and host data is looked up by document path rather than by ModulePath.
    /// </summary>
    public IManagedSymbolDocument GetDocument(IUserDebugPath url, bool canGetInfoFromHost)
    {
      IManagedSymbolDocument cachedDocument = TryGetDocumentFromCache(url);

      if (cachedDocument != null)
        return cachedDocument;

      if (!canGetInfoFromHost)
        return null;

      ExtendedDebugData data = TryGetDebugDataFromHost(url);

      if (data == null)
        return null;

      AddDebugData(data);

      return TryGetManagedDocument(data, url);
    }

    public IManagedSymbolDocument[] GetDocuments()
    {
      using (myDebugDataLock.UsingReadLock())
      {
        // ToArray runs the lazy SelectMany while the read lock is held; returning the query itself
        // would enumerate the set after the lock is released.
        return myDebugDatas.SelectMany(data => data.DebugData.Documents.Select(document =>
          (IManagedSymbolDocument) document.ToManagedPdbDocument(myProvider.GetInternalReader(data), data.Origin))).ToArray();
      }
    }

    public void AddDebugData(ExtendedDebugData data)
    {
      using (myDebugDataLock.UsingWriteLock())
        myDebugDatas.Add(data);
    }

    private IManagedSymbolMethod TryGetMethodFromCache(uint token)
    {
      MetadataToken metadataToken = new MetadataToken(token);
      using (myDebugDataLock.UsingReadLock())
      {
        // The query is lazy, so it must be consumed inside the using block to stay under the read
        // lock.
        return (from data in myDebugDatas
            select TryGetManagedMethod(data, metadataToken)).FirstNotNull();
      }
    }

    [CanBeNull]
    private IManagedSymbolMethod TryGetManagedMethod([NotNull] ExtendedDebugData data, MetadataToken token)
    {
      DebugMethod protobufMethod = data.DebugData.TryGetMethod(token);
      if (protobufMethod == null)
        return null;

      return new ManagedPdbSymbolMethod(protobufMethod, myProvider.GetInternalReader(data));
    }

    private IManagedSymbolDocument TryGetDocumentFromCache(IUserDebugPath url)
    {
      using (myDebugDataLock.UsingReadLock())
      {
        foreach (var data in myDebugDatas)
        {
          var result = TryGetManagedDocument(data, url);
          if (result != null)
            return result;
        }
      }

      // This runs only after the read lock is released, because AddDebugData takes the write lock.
      ExtendedDebugData cachedData = myProvider.GetDebugDataForDocumentFromCache(url);

      if (cachedData == null)
        return null;

      AddDebugData(cachedData);

      return TryGetManagedDocument(cachedData, url);
    }

    [CanBeNull]
    private IManagedSymbolDocument TryGetManagedDocument([NotNull] ExtendedDebugData data, IUserDebugPath userPath)
    {
      DebugDocument protobufDocument = data.DebugData.TryGetDocument(userPath.Path);
      if (protobufDocument == null)
        return null;

      return protobufDocument.ToManagedPdbDocument(myProvider.GetInternalReader(data), data.Origin);
    }

    private ExtendedDebugData TryGetDebugDataFromHost(uint token) =>
      myProvider.GetTypeDebugInfoForToken(ModulePath, token).GetTaskResult(NotifyAboutError);

    private ExtendedDebugData TryGetDebugDataFromHost([NotNull] IUserDebugPath userPath) =>
      myProvider.GetTypeDebugInfoForDocument(userPath).GetTaskResult(NotifyAboutError);

    /// <summary>
    /// The exception is not inspected; every failure yields the same fixed error notification.
    /// </summary>
    private void NotifyAboutError(System.Exception ex)
    {
      mySession.RaiseTargetNotificationSent("Could not get symbols", Events.NotificationType.Error, Events.NotificationSubject.Default);
    }
  }
}
