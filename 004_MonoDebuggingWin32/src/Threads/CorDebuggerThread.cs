using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Threads;

namespace Mono.Debugging.Win32.Threads
{
  /// <summary>
  /// A managed thread of the debugged process, over the debugging API's thread.
  /// </summary>
  public class CorDebuggerThread : IThread
  {
    public CorDebuggerThread([NotNull] ICorDebugThread thread)
    {
      Thread = thread;
      Id = thread.GetThreadId();
    }

    [NotNull]
    public ICorDebugThread Thread { get; }

    public long Id { get; }

    /// <summary>
    /// Walks the thread's frames from the active one outwards.
    /// </summary>
    public ICallStack CallStack => new CallStack<ICorDebugFrame>(this, GetFrames());

    private IEnumerable<ICorDebugFrame> GetFrames()
    {
      var frames = new List<ICorDebugFrame>();
      if (Thread.QueryInterface<ICorDebugThread3>().CreateStackWalk(out var stackWalk) != 0)
        return frames;
      do
      {
        if (stackWalk.GetFrame(out var frame) == 0)
          frames.Add(frame);
      } while (stackWalk.Next() == 0);
      return frames;
    }
  }
}
