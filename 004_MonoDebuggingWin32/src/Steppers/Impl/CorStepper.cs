using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.Steppers;
using Mono.Debugging.Win32.Threads;

namespace Mono.Debugging.Win32.Steppers.Impl
{
  /// <summary>
  /// Steps a thread through the runtime's stepper; the sequence point stepper sends the ranges of
  /// steps into and over.
  /// </summary>
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorStepper : Stepper<ICorThread, CorAfterStepState, CorStepContext>
  {
    private readonly CorDebuggerSession mySession;

    public CorStepper(ILogger logger, CorDebuggerSession session)
      : base(logger, session, CorThreadComparer.Instance)
    {
      mySession = session;
    }

    protected override SequencePointState GetSequencePointState(ICorThread thread, bool isInto, CorStepContext stepContext) =>
      stepContext.SequencePointRange is { } sequencePointRange
        ? new SequencePointState(stepContext.MethodToken, sequencePointRange, mySession.ThreadsManager.GetThread(thread).CallStack.FrameCount)
        : null;

    protected override void OnDeactivateThread(ICorThread thread) { }

    /// <summary>
    /// With no range the step stops at the next instruction.
    /// </summary>
    protected override void DoStepInto(CorStepContext stepContext) => StepRange(stepContext, true);

    protected override void DoStepOver(CorStepContext stepContext) => StepRange(stepContext, false);

    protected override void DoStepOut(CorStepContext stepContext)
    {
      stepContext.Stepper.StepOut();
      ThreadsManager.ContinueWithTimeStamp();
    }

    /// <summary>
    /// As on Soft, the step goes on into calls from where it is, through the rest of the current
    /// sequence point.
    /// </summary>
    protected override void TryLeaveIgnoredFrame(CorStepContext stepContext) => StepRange(stepContext, true);

    private void StepRange(CorStepContext stepContext, bool isInto)
    {
      stepContext.Stepper.StepRange(isInto, stepContext.SequencePointRange is { } range
        ? new[] { range.ToCorStepRange() }
        : new JetBrains.Debugger.CorApi.ComInterop.COR_DEBUG_STEP_RANGE[0]);
      ThreadsManager.ContinueWithTimeStamp();
    }
  }
}
