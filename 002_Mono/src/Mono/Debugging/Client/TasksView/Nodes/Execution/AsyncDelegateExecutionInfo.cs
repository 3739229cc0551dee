using Mono.Debugging.Client.Values.DelegateSubscribers;

namespace Mono.Debugging.Client.TasksView.Nodes.Execution
{
  public class AsyncDelegateExecutionInfo : NoFrameExecutionInfo
  {
    /// <summary>
    /// No constructor sets this property, so it keeps its default null.
    /// </summary>
    public DelegateSourceInfo? DelegateSourceInfo { get; }
  }
}
