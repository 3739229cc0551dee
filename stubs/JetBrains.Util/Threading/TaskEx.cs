// Stand-in for JetBrains.Util.Threading's task helpers.
using System;
using System.Threading.Tasks;

namespace JetBrains.Util.Threading
{
  public static class TaskEx
  {
    /// <summary>
    /// Canceled, or failed only because its work was canceled.
    /// </summary>
    public static bool IsProcessCancelled(this Task task)
    {
      return task.IsCanceled || task.IsFaulted && task.Exception?.GetBaseException() is OperationCanceledException;
    }
  }
}
