/*
 * Graph node for a thread, holding its id and its synchronous execution info, which is declared
 * non-null on read.
 */
using JetBrains.Annotations;
using Mono.Debugging.Client.TasksView.Nodes.Execution;

namespace Mono.Debugging.Client.TasksView.Nodes
{
  public class TasksViewThreadNode : TasksViewGraphNode
  {
    public SyncExecutionInfo ExecutionInfo { [return: NotNull] get; set; }
    
    public long ThreadId { get; set; }
  }
}
