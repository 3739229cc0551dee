using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Threads;

namespace Mono.Debugging.Win32.Threads
{
  /// <summary>
  /// Keeps one debugger thread per managed thread of the debugged process, and the thread the user
  /// is looking at.
  /// </summary>
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorThreadsManager : IThreadsManager<ICorThread>
  {
    private readonly object myLock = new object();
    private readonly Dictionary<long, CorDebuggerThread> myThreads = new Dictionary<long, CorDebuggerThread>();

    [CanBeNull]
    public CorDebuggerThread ActiveThread { get; private set; }

    /// <summary>
    /// Returns the known debugger thread of the thread, adding it when it is new.
    /// </summary>
    [Injected]
    public CorDebuggerSession Session { get; protected internal set; }

    IThread<ICorThread> IThreadsManager<ICorThread>.ActiveThread => ActiveThread;

    IThread<ICorThread> IThreadsManager<ICorThread>.GetThread(ICorThread thread) => GetThread(thread);

    [NotNull]
    public CorDebuggerThread GetThread([NotNull] ICorThread thread) => GetThread(thread.CorDebugThread);

    /// <summary>
    /// Lets the stopped process run on.
    /// </summary>
    public void ContinueWithTimeStamp()
    {
      Session.Continue();
    }

    [NotNull]
    public CorDebuggerThread GetThread([NotNull] ICorDebugThread thread)
    {
      lock (myLock)
      {
        var id = (long)thread.GetThreadId();
        if (!myThreads.TryGetValue(id, out var result))
          myThreads[id] = result = new CorDebuggerThread(thread, Session);
        return result;
      }
    }

    /// <summary>
    /// The debugger threads of the given threads, in their order; threads that are gone are dropped.
    /// </summary>
    [NotNull]
    public IReadOnlyList<CorDebuggerThread> Update([NotNull] IEnumerable<ICorDebugThread> threads)
    {
      lock (myLock)
      {
        var result = threads.Select(GetThread).ToArray();
        foreach (var id in myThreads.Keys.Except(result.Select(t => t.Id)).ToArray())
          myThreads.Remove(id);
        if (ActiveThread != null && !myThreads.ContainsKey(ActiveThread.Id))
          ActiveThread = null;
        return result;
      }
    }

    /// <summary>
    /// The debugger threads known so far.
    /// </summary>
    [NotNull]
    public IReadOnlyList<CorDebuggerThread> Threads
    {
      get
      {
        lock (myLock)
          return myThreads.Values.ToArray();
      }
    }

    /// <summary>
    /// The known debugger thread with the id, or null.
    /// </summary>
    [CanBeNull]
    public CorDebuggerThread GetThreadById(long id)
    {
      lock (myLock)
        return myThreads.TryGetValue(id, out var thread) ? thread : null;
    }

    public void SetActiveThread([CanBeNull] CorDebuggerThread thread)
    {
      ActiveThread = thread;
    }

    public void ResetActiveThread()
    {
      ActiveThread = null;
    }
  }
}
