/*
 * Wraps a runtime thread mirror. The id is read once, at construction. Every read of CallStack
 * asks the mirror for its current frames and wraps each one as a SoftStackFrame of this session.
 */
using JetBrains.Annotations;
using Mono.Debugger.Soft;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Soft.Threads
{
  /// <summary>
  /// A thread of the debugged program, over the runtime's mirror of it.
  /// </summary>
  public class SoftDebuggerThread : IThread<ThreadMirror>
  {
    private readonly SoftDebuggerSession mySession;

    public SoftDebuggerThread([NotNull] ThreadMirror thread, [NotNull] SoftDebuggerSession session)
    {
      Thread = thread;
      Id = thread.ThreadId;
      mySession = session;
    }

    [NotNull]
    public ThreadMirror Thread { get; }

    public long Id { get; }

    /// <summary>
    /// Nothing is cached: each read builds a new call stack from the frames the runtime gives at
    /// that moment.
    /// </summary>
    public ICallStack CallStack =>
      new CallStack<StackFrame>(this, Thread.GetFrames(), (callStack, frame) => new SoftStackFrame(callStack, frame, mySession));

    /// <summary>
    /// Prints only the runtime's thread id.
    /// </summary>
    public override string ToString() => Id.ToString();
  }
}
