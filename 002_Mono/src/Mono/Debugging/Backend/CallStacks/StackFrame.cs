using System;
using JetBrains.Annotations;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Backend.CallStacks
{
  /// <summary>
  /// A physical frame of a call stack, over the backend's frame object.
  /// </summary>
  public class StackFrame<TFrame> : IStackFrame<TFrame>
  {
    public StackFrame([NotNull] ICallStack callStack, [NotNull] TFrame frame)
    {
      CallStack = callStack;
      Frame = frame;
    }

    public ICallStack CallStack { get; }

    public TFrame Frame { get; }

    /// <summary>
    /// Worked out from the frame's symbols by the stepping backends, which don't do it yet.
    /// </summary>
    public IStackFrameProperties Properties => throw new NotImplementedException();
  }
}
