using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Threads;

namespace Mono.Debugging.Backend.CallStacks
{
  /// <summary>
  /// The physical frames of a thread, the active one first.
  /// </summary>
  public class CallStack<TFrame> : ICallStack
  {
    /// <summary>
    /// A backend that works out more of its frames makes them itself.
    /// </summary>
    public CallStack([NotNull] IThread thread, [NotNull] IEnumerable<TFrame> frames,
      [CanBeNull] Func<ICallStack, TFrame, IStackFrame> createFrame = null)
    {
      Thread = thread;
      Frames = frames.Select(frame => createFrame?.Invoke(this, frame) ?? new StackFrame<TFrame>(this, frame)).ToArray();
    }

    public IThread Thread { get; }

    public IReadOnlyList<IStackFrame> Frames { get; }

    public int FrameCount => Frames.Count;

    public IStackFrame TopFrame => Frames.FirstOrDefault();
  }
}
