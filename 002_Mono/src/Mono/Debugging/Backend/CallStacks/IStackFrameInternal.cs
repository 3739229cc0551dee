using JetBrains.Annotations;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Backend.CallStacks
{
  /// <summary>
  /// A frame with the backend's view of its physical frame.
  /// </summary>
  public interface IStackFrameInternal : IStackFrame
  {
    [NotNull]
    IFramePhysicalAdapter PhysicalAdapter { get; }
  }
}
