using System;
using JetBrains.Annotations;

namespace Mono.Debugging.Client.TasksView.Nodes.Execution
{
  /// <summary>
  /// In this option the exeuction node doesn't contain any frame info, e.g.
  /// Dispatch() method, where the underlying state machine has already exited.
  /// </summary>
  public class StateMachineWithoutFrameExecutionInfo : NoFrameExecutionInfo
  {
    /// <summary>
    /// Source location is nullable because a method whose state machine has exited may have no
    /// mapped position.
    /// </summary>
    public StateMachineWithoutFrameExecutionInfo(
      Guid? mvid,
      uint? methodToken,
      [CanBeNull] SourceLocation sourceLocation,
      bool isUserCode,
      string methodQualifiedName
    ) : base(mvid, methodToken, methodQualifiedName, isUserCode)
    {
      SourceLocation = sourceLocation;
    }

    [CanBeNull]
    public SourceLocation SourceLocation { get; }
  }
}
