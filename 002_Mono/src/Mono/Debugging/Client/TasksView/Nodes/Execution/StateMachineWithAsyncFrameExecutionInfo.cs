using JetBrains.Annotations;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Client.TasksView.Nodes.Execution
{
  /// <summary>
  /// This type of ExecutionInfo contains only IStackFrame of async method, which is
  /// calling task.Wait(). All sync frames, which led us to this method were skipped.
  /// </summary>
  public class StateMachineWithAsyncFrameExecutionInfo : ITasksViewNodeExecutionInfo
  {
    /// <summary>
    /// Only the async frame is kept; the sync frames below it are not stored.
    /// </summary>
    public StateMachineWithAsyncFrameExecutionInfo([NotNull] IStackFrame asyncStackFrame)
    {
      AsyncStackFrame = asyncStackFrame;
    }
    
    [NotNull]
    public IStackFrame AsyncStackFrame { get; }
  }
}
