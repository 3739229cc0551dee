using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Client.Threads;

namespace Mono.Debugging.Client.CallStacks
{
  /// <summary>
  /// The frames of a thread, the active one first, as they stood when the call stack was read.
  /// </summary>
  public interface ICallStack
  {
    [NotNull]
    IThread Thread { get; }

    [NotNull]
    IReadOnlyList<IStackFrame> Frames { get; }

    int FrameCount { get; }

    [CanBeNull]
    IStackFrame TopFrame { get; }
  }
}
