/*
 * Base node of the tasks view graph: a mutable status and the nodes it waits for.
 */
using System.Collections.Generic;

namespace Mono.Debugging.Client.TasksView.Nodes
{
  public abstract class TasksViewGraphNode : ITasksViewGraphNode
  {
    public TasksViewNodeStatus Status { get; set; }
    public IReadOnlyCollection<ITasksViewGraphNode> WaitsFor { get; set; }
  }
}
