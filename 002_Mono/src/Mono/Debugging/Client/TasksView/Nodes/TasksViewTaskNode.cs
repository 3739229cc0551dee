/*
 * Graph node for a task, with optional execution info, a task id and a parent id, all settable.
 */
using JetBrains.Annotations;
using Mono.Debugging.Client.TasksView.Nodes.Execution;

namespace Mono.Debugging.Client.TasksView.Nodes
{
  public class TasksViewTaskNode : TasksViewGraphNode
  {
    [CanBeNull]
    public ITasksViewNodeExecutionInfo ExecutionInfo { get; set; }

    public int? TaskId { get; set; }
    public int? ParentId { get; set; }
  }
}
