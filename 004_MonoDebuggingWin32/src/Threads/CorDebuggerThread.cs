/*
 * Exposes a managed thread of the debugged process. The thread is wrapped once and its id read
 * once, at construction. Each read of CallStack walks the thread's frames through ICorDebugThread3
 * and wraps each frame found as a CorStackFrame.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Win32.Frames;

namespace Mono.Debugging.Win32.Threads
{
  /// <summary>
  /// A managed thread of the debugged process, over the debugging API's thread.
  /// </summary>
  public class CorDebuggerThread : IThread<ICorThread>
  {
    private readonly CorDebuggerSession mySession;

    public CorDebuggerThread([NotNull] ICorDebugThread thread, [NotNull] CorDebuggerSession session)
    {
      mySession = session;
      Thread = CorThread.Create(thread);
      Id = thread.GetThreadId();
    }

    [NotNull]
    public ICorThread Thread { get; }

    public long Id { get; }

    /// <summary>
    /// Walks the thread's frames from the active one outwards.
    /// </summary>
    public ICallStack CallStack => new CallStack<ICorFrame>(this, GetFrames(), (callStack, frame) => new CorStackFrame(callStack, frame, mySession));

    private IEnumerable<ICorFrame> GetFrames()
    {
      var frames = new List<ICorFrame>();
      // When the stack walk cannot be created (a nonzero HRESULT), the call stack is empty rather
      // than an error.
      if (Thread.CorDebugThread.QueryInterface<ICorDebugThread3>().CreateStackWalk(out var stackWalk) != 0)
        return frames;
      do
      {
        // A frame that GetFrame fails on is skipped, and the walk moves on to the next one.
        if (stackWalk.GetFrame(out var frame) == 0)
          frames.Add(CorFrame.Create(frame));
      } while (stackWalk.Next() == 0);
      return frames;
    }
  }
}
