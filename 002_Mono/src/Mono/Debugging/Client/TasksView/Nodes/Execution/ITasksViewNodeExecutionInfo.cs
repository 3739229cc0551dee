namespace Mono.Debugging.Client.TasksView.Nodes.Execution
{
  /// <summary>
  /// What a tasks-view node is executing: frames, a state machine or a method without a frame.
  /// </summary>
  public interface ITasksViewNodeExecutionInfo
  {
  }
}
