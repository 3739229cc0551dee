/*
 * Adds an indexed frame lookup to call stacks that throws IndexOutOfRangeException, with the
 * requested index and the frame count in its message, when the index is past the last frame.
 */
using System;
using System.Linq;
using Mono.Debugging.Client.Threads;

namespace Mono.Debugging.Client.CallStacks
{
  public static class ICallStackEx
  {
    public static IStackFrame GetFrame(this ICallStack callStack, int index)
    {
      var frames = callStack.Frames;
      if (index >= frames.Count)
      {
        throw new IndexOutOfRangeException(($"Can't get frame {index} because the callstack has only {frames.Count} frames"));
      }
      return frames[index];
    }
  }
}
