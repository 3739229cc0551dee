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
    public CallStack([NotNull] IThread thread, [NotNull] IEnumerable<TFrame> frames,
      [CanBeNull] Func<TFrame, IStackFrameProperties> getProperties = null)
    {
      Thread = thread;
      Frames = frames.Select(frame => (IStackFrame)new StackFrame<TFrame>(this, frame, getProperties)).ToArray();
    }

    public IThread Thread { get; }

    public IReadOnlyList<IStackFrame> Frames { get; }

    public int FrameCount => Frames.Count;

    public IStackFrame TopFrame => Frames.FirstOrDefault();
  }
}
