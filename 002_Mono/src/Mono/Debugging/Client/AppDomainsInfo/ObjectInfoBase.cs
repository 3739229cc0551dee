/*
 * Keeps one disposable info object per key taken from a source object, in a dictionary guarded by
 * a recursive reader-writer lock. Subclasses supply the key and the factory. Lookups take the read
 * lock, while creation, removal and disposal take the write lock. Removing an entry, or disposing
 * the whole cache, also disposes the info objects it held.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using JetBrains.Util.Concurrency;
using JetBrains.Annotations;
using JetBrains.Util;

namespace Mono.Debugging.Client.AppDomainsInfo
{
  public abstract class ObjectInfoBase<TKey, TObject, TObjectInfo> : IDisposable
    where TObjectInfo : class, IDisposable
  {
    protected Dictionary<TKey, TObjectInfo> ObjectsInfo { get; }

    protected ReaderWriterLockSlim ObjectInfoLock { get; }

    protected ObjectInfoBase()
    {
      // Recursion support is needed because RemoveObjectInfo calls TryGetObjectInfo, which takes
      // the read lock while the write lock is already held; without it that call would throw
      // LockRecursionException.
      ObjectInfoLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
      ObjectsInfo = new Dictionary<TKey, TObjectInfo>();
    }

    protected abstract TKey GetKey([NotNull] TObject obj);

    protected abstract TObjectInfo CreateObjectInfo([NotNull] TObject obj);

    [NotNull]
    protected TObjectInfo GetOrCreateObjectInfo([NotNull] TObject obj)
    {
      var key = GetKey(obj);

      using (ObjectInfoLock.UsingReadLock())
        if (ObjectsInfo.TryGetValue(key, out var objectInfo))
          return objectInfo;

      using (ObjectInfoLock.UsingWriteLock())
      {
        // Checked again under the write lock, because another thread may have added the key after
        // the read lock was released; a second Add of the same key would throw.
        if (ObjectsInfo.TryGetValue(key, out var objectInfo))
          return objectInfo;

        objectInfo = CreateObjectInfo(obj);

        ObjectsInfo.Add(key, objectInfo);

        return objectInfo;
      }
    }

    [CanBeNull]
    protected TObjectInfo TryGetObjectInfo([NotNull] TObject obj)
    {
      var key = GetKey(obj);

      using (ObjectInfoLock.UsingReadLock())
      {
        if (ObjectsInfo.TryGetValue(key, out var objectInfo))
          return objectInfo;
      }

      return null;
    }

    protected bool RemoveObjectInfo([NotNull] TObject obj)
    {
      var key = GetKey(obj);

      using (ObjectInfoLock.UsingWriteLock())
      {
        var objectInfo = TryGetObjectInfo(obj);
        objectInfo?.Dispose();
        return ObjectsInfo.Remove(key);
      }
    }

    [NotNull]
    protected IEnumerable<TObjectInfo> GetAllObjectsInfo()
    {
      using (ObjectInfoLock.UsingReadLock())
        return ObjectsInfo.Values.ToArray();
    }

    public virtual void Dispose()
    {
      using (ObjectInfoLock.UsingWriteLock())
      {
        foreach (var objectInfo in ObjectsInfo.Values)
          objectInfo?.Dispose();
        ObjectsInfo.Clear();
      }

      // The lock is disposed last, so later calls on this instance that need the lock will fail.
      ObjectInfoLock?.Dispose();
    }
  }
}
