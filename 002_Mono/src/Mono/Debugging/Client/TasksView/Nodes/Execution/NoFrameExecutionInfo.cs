using System;
using JetBrains.Annotations;

namespace Mono.Debugging.Client.TasksView.Nodes.Execution
{
  /// <summary>
  /// In this option the execution node doesn't contain any frame info, e.g.
  /// Dispatch() method, where the underlying state machine has already exited.
  /// </summary>
  public class NoFrameExecutionInfo : ITasksViewNodeExecutionInfo
  {
    /// <summary>
    /// Mvid and token may be null when the method cannot be resolved; the qualified name is still
    /// required for display.
    /// </summary>
    public NoFrameExecutionInfo(
      Guid? mvid,
      uint? methodToken,
      [NotNull] string methodQualifiedName,
      bool isUserCode
    )
    {
      Mvid = mvid;
      MethodToken = methodToken;
      MethodQualifiedName = methodQualifiedName;
      IsUserCode = isUserCode;
    }

    public Guid? Mvid { get; }
    public uint? MethodToken { get; }
    [NotNull]
    public string MethodQualifiedName { get; }
    public bool IsUserCode { get; }
  }
}
