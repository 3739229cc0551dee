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
    [CanBeNull] private readonly Func<TFrame, IStackFrameProperties> myGetProperties;
    private IStackFrameProperties myProperties;

    public StackFrame([NotNull] ICallStack callStack, [NotNull] TFrame frame,
      [CanBeNull] Func<TFrame, IStackFrameProperties> getProperties = null)
    {
      CallStack = callStack;
      Frame = frame;
      myGetProperties = getProperties;
    }

    public ICallStack CallStack { get; }

    public TFrame Frame { get; }

    /// <summary>
    /// Worked out once, from the frame's symbols, by the backend that made the call stack; a backend
    /// that gives no way to work them out doesn't have them yet.
    /// </summary>
    public IStackFrameProperties Properties =>
      myProperties ??= (myGetProperties ?? throw new NotImplementedException())(Frame);
  }
}
