using JetBrains.Annotations;

namespace Mono.Debugging.Client.CallStacks
{
  /// <summary>
  /// One frame of a call stack.
  /// </summary>
  public interface IStackFrame
  {
    [NotNull]
    ICallStack CallStack { get; }

    [NotNull]
    IStackFrameProperties Properties { get; }
  }
}
