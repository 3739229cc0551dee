using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Mono.Debugger.Soft;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Client.Threads;

namespace Mono.Debugging.Soft.Threads
{
  /// <summary>
  /// Keeps one debugger thread per live thread of the debugged program, in the order they started,
  /// and the thread the user is looking at.
  /// </summary>
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftThreadsManager : IThreadsManager<ThreadMirror>
  {
    private readonly object myLock = new object();
    private readonly List<SoftDebuggerThread> myThreads = new List<SoftDebuggerThread>();

    [Injected]
    public SoftDebuggerSession Session { get; protected internal set; }

    [CanBeNull]
    public SoftDebuggerThread ActiveThread { get; private set; }

    IThread<ThreadMirror> IThreadsManager<ThreadMirror>.ActiveThread => ActiveThread;

    /// <summary>
    /// Returns the known debugger thread of the mirror, adding it when it is new.
    /// </summary>
    [NotNull]
    public SoftDebuggerThread GetThread([NotNull] ThreadMirror thread)
    {
      lock (myLock)
      {
        var result = myThreads.FirstOrDefault(t => t.Thread == thread);
        if (result == null)
          myThreads.Add(result = new SoftDebuggerThread(thread, Session));
        return result;
      }
    }

    IThread<ThreadMirror> IThreadsManager<ThreadMirror>.GetThread(ThreadMirror thread) => GetThread(thread);

    public void RemoveThread([NotNull] ThreadMirror thread)
    {
      lock (myLock)
      {
        myThreads.RemoveAll(t => t.Thread == thread);
        if (ActiveThread?.Thread == thread)
          ActiveThread = null;
      }
    }

    public void SetActiveThread([CanBeNull] ThreadMirror thread)
    {
      ActiveThread = thread == null ? null : GetThread(thread);
    }

    [NotNull]
    public IReadOnlyList<IThread> GetThreads()
    {
      lock (myLock)
        return myThreads.ToArray();
    }

    public void Clear()
    {
      lock (myLock)
      {
        myThreads.Clear();
        ActiveThread = null;
      }
    }

    /// <summary>
    /// Lets all threads of the stopped program run on; what was read of it while stopped is stale after.
    /// </summary>
    public void ContinueWithTimeStamp()
    {
      Session.IncrementDebuggeeTimestamp();
      Session.Resume();
    }
  }
}
