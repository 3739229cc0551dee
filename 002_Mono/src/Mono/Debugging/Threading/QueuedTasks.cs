using System;
using System.Collections.Concurrent;
using System.Threading;
using JetBrains.Annotations;
using JetBrains.Util;

namespace Mono.Debugging.Threading
{
  /// <summary>
  /// A main thread of its own that runs queued tasks one at a time, in order, until disposed. A
  /// task that throws is logged and the next one runs.
  /// </summary>
  public class QueuedTasks : IQueuedTasks, IDisposable
  {
    private readonly BlockingCollection<(string Description, Action Action)> myTasks = new BlockingCollection<(string, Action)>();
    private readonly object myConditionLock = new object();
    private readonly ILogger myLogger;
    private readonly Thread myThread;

    public QueuedTasks([NotNull] ILogger logger, [NotNull] string name)
    {
      myLogger = logger;
      myThread = new Thread(() =>
      {
        foreach (var task in myTasks.GetConsumingEnumerable())
          Run(task);
      }) { Name = name, IsBackground = true };
      myThread.Start();
    }

    public void QueueRuntimeEventToMainThread(string description, Action action)
    {
      myTasks.Add((description, action));
    }

    public void AssertMainThread()
    {
      if (Thread.CurrentThread != myThread)
        throw new InvalidOperationException($"Must run on {myThread.Name}, not on {Thread.CurrentThread.Name}");
    }

    public bool WaitFor(Func<bool> condition, TimeSpan timeout, QueuedDebuggerTaskType taskType)
    {
      var deadline = DateTime.UtcNow + timeout;
      while (!condition())
      {
        var left = deadline - DateTime.UtcNow;
        if (left <= TimeSpan.Zero)
          return false;
        if (Thread.CurrentThread == myThread)
        {
          if (myTasks.TryTake(out var task, left))
            Run(task);
          continue;
        }

        lock (myConditionLock)
          if (!condition())
            Monitor.Wait(myConditionLock, left);
      }

      return true;
    }

    public void CheckCondition()
    {
      lock (myConditionLock)
        Monitor.PulseAll(myConditionLock);
      // A main thread that waits takes this and checks again.
      myTasks.Add(("Check condition", () => { }));
    }

    /// <summary>
    /// The main thread ends once the tasks queued so far have run.
    /// </summary>
    public void Dispose()
    {
      myTasks.CompleteAdding();
    }

    private void Run((string Description, Action Action) task)
    {
      try
      {
        task.Action();
      }
      catch (Exception e)
      {
        myLogger.Error(e);
      }

      lock (myConditionLock)
        Monitor.PulseAll(myConditionLock);
    }
  }
}
