// Stand-in for JetBrains.Util.Concurrency's lock helpers: take a ReaderWriterLockSlim for the span of
// a using block.
using System;
using System.Threading;

namespace JetBrains.Util.Concurrency
{
  public static class ReaderWriterLockSlimEx
  {
    public static IDisposable UsingReadLock(this ReaderWriterLockSlim rwLock)
    {
      rwLock.EnterReadLock();
      return new Releaser(rwLock.ExitReadLock);
    }

    public static IDisposable UsingWriteLock(this ReaderWriterLockSlim rwLock)
    {
      rwLock.EnterWriteLock();
      return new Releaser(rwLock.ExitWriteLock);
    }

    private sealed class Releaser : IDisposable
    {
      private readonly Action myRelease;

      public Releaser(Action release)
      {
        myRelease = release;
      }

      public void Dispose()
      {
        myRelease();
      }
    }
  }
}
