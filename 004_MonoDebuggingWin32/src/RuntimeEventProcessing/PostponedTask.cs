/*
 * Immutable record of deferred work: a named delegate returning bool, tagged with a thread id, a
 * priority and the IsStopTaskPossibly flag, none of which are checked or run here.
 */
using System;
using JetBrains.Annotations;

namespace Mono.Debugging.Win32.RuntimeEventProcessing
{
  public class PostponedTask
  {
    [NotNull]
    public string TaskName { get; }
    public uint ThreadId { get; }
    public Func<bool> Task { get; }
    public PostponedTaskPriority Priority { get; }
    
    public bool IsStopTaskPossibly { get; }

    public PostponedTask([NotNull] string taskName, uint threadId, Func<bool> task,
      PostponedTaskPriority priority, bool isStopTaskPossibly)
    {
      TaskName = taskName;
      ThreadId = threadId;
      Task = task;
      Priority = priority;
      IsStopTaskPossibly = isStopTaskPossibly;
    }
  }
}
