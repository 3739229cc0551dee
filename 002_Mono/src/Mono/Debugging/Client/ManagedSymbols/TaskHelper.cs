/*
 * Blocking task helpers: GetTaskResult waits for the task and returns default(T) when
 * IsProcessCancelled reports cancellation, or on a fault after passing the exception to
 * notifyAboutError. IsSuccessCompleted checks for RanToCompletion only.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Metadata.Debug;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util.Threading;
using Mono.Debugging.Client;

namespace Mono.Debugging.Client.ManagedSymbols
{
  public static class TaskHelper
  {
    [CanBeNull]
    public static T GetTaskResult<T>(this System.Threading.Tasks.Task<T> task, [NotNull] Action<Exception> notifyAboutError)
    {
      return task.ContinueWith(t =>
      {
        if (t.IsProcessCancelled())
        {
          return default(T);
        }

        if (t.IsFaulted)
        {
          notifyAboutError(t.Exception);
          return default(T);
        }

        return t.Result;
      }).Result;
    }

    public static bool IsSuccessCompleted(this System.Threading.Tasks.Task task)
    {
      return task.Status == System.Threading.Tasks.TaskStatus.RanToCompletion;
    }
  }
}
