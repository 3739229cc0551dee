/*
 * Wraps a thread of the debugging API and reads its id once, at construction. The private
 * constructor leaves Create as the only way to make one.
 */
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;

namespace Mono.Debugging.Win32.Threads
{
  public class CorThread : ICorThread
  {
    private CorThread(ICorDebugThread thread)
    {
      CorDebugThread = thread;
      ThreadId = thread.GetThreadId();
    }

    public ICorDebugThread CorDebugThread { get; }

    public uint ThreadId { get; }

    [NotNull]
    public static CorThread Create([NotNull] ICorDebugThread thread) => new CorThread(thread);
  }
}
