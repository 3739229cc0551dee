using JetBrains.Annotations;
using Mono.Debugger.Soft;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Threads;

namespace Mono.Debugging.Soft.Threads
{
  /// <summary>
  /// A thread of the debugged program, over the runtime's mirror of it.
  /// </summary>
  public class SoftDebuggerThread : IThread
  {
    public SoftDebuggerThread([NotNull] ThreadMirror thread)
    {
      Thread = thread;
      Id = thread.ThreadId;
    }

    [NotNull]
    public ThreadMirror Thread { get; }

    public long Id { get; }

    public ICallStack CallStack => new CallStack<StackFrame>(this, Thread.GetFrames());
  }
}
