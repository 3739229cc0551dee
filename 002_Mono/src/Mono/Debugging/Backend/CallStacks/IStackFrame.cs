using JetBrains.Annotations;

namespace Mono.Debugging.Backend.CallStacks
{
  /// <summary>
  /// A frame over the backend's own frame object.
  /// </summary>
  public interface IStackFrame<out TFrame> : Client.CallStacks.IStackFrame
  {
    [NotNull]
    TFrame Frame { get; }
  }
}
