/*
 * Records where a thread stands when a step begins. The function, module, method token, IL offset
 * and sequence point range are read from the session by CreateStepContext. The runtime stepper
 * that performs the step is kept alongside them. Thread, token, method, range and offset go to the
 * base class; the handles of the debugging API stay here.
 */
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Client.ManagedSymbols;
using Mono.Debugging.Client.Steppers;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.Threads;

namespace Mono.Debugging.Win32.Steppers.Impl
{
  /// <summary>
  /// Where a thread is when a step starts, with the runtime's stepper that does the step.
  /// </summary>
  public class CorStepContext : StepContext<ICorThread>
  {
    public CorStepContext([NotNull] CorDebuggerSession session, [NotNull] ICorThread thread, [NotNull] ICorDebugStepper stepper,
      [NotNull] ICorDebugProcess process, [CanBeNull] ICorFrame frame, [CanBeNull] ICorDebugFunction function,
      [CanBeNull] ICorDebugModule module, [CanBeNull] IManagedSymbolMethod method, uint methodToken, uint currentIlOffset,
      SequencePointRange? sequencePointRange)
      : base(thread, methodToken, method, sequencePointRange, currentIlOffset, thread.ThreadId)
    {
      Session = session;
      Stepper = stepper;
      Process = process;
      Frame = frame;
      Function = function;
      Module = module;
    }

    [NotNull]
    public CorDebuggerSession Session { get; }

    [NotNull]
    public ICorDebugStepper Stepper { get; }

    [NotNull]
    public ICorDebugProcess Process { get; }

    /// <summary>
    /// Frame, function and module may each be null, for example when the thread has no managed
    /// frame.
    /// </summary>
    [CanBeNull]
    public ICorFrame Frame { get; }

    [CanBeNull]
    public ICorDebugFunction Function { get; }

    [CanBeNull]
    public ICorDebugModule Module { get; }

    [NotNull]
    public static CorStepContext CreateStepContext([NotNull] CorDebuggerSession session, [NotNull] ICorThread thread,
      [NotNull] ICorDebugStepper stepper)
    {
      // The sixth value that GetStepProperties returns is dropped. Everything else is taken at the
      // moment of this call.
      var (process, frame, function, module, method, _, methodToken, ilOffset, sequencePointRange) = session.GetStepProperties(thread);
      return new CorStepContext(session, thread, stepper, process, frame, function, module, method, methodToken, ilOffset, sequencePointRange);
    }
  }
}
