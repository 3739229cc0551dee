using System.Collections.Generic;

namespace Mono.Debugging.Client.TasksView.Nodes
{
  /// <summary>
  /// A task or a thread in the tasks view, with the nodes it waits for.
  /// </summary>
  public interface ITasksViewGraphNode
  {
    TasksViewNodeStatus Status { get; }

    IReadOnlyCollection<ITasksViewGraphNode> WaitsFor { get; }
  }
}
