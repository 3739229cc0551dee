namespace Mono.Debugging.Client.TasksView.Nodes
{
  /// <summary>
  /// The state a tasks-view node is in.
  /// </summary>
  public enum TasksViewNodeStatus
  {
  }
}
