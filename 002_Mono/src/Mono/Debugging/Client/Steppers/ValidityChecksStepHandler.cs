/*
 * Step handler that checks the after-step state before others act. An invalid state, or queued
 * callbacks on the stopped thread, makes it answer ContinueExecution, which the stepper turns into
 * a resume through the threads manager. Otherwise it answers ContinueBreaking so the next handler
 * is tried.
 */
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Client.Steppers
{
  /// <summary>
  /// Interrupts the strategy chain in case of invalid AfterStepState
  /// </summary>
  [DebuggerSessionComponent]
  public class ValidityChecksStepHandler<TThread, TAfterStepState, TStepContext>
    : IStepHandler<TThread, TAfterStepState, TStepContext>
    where TThread : class
    where TStepContext : StepContext<TThread>
    where TAfterStepState : AfterStepState<TThread, TStepContext>
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<ValidityChecksStepHandler<TThread, TAfterStepState, TStepContext>>();
    /// <summary>
    /// Handlers run in descending priority, so this check comes after the debugger-hidden handler
    /// at int.MaxValue - 1.
    /// </summary>
    public int Priority => 6000;

    public StepHandleResult TryStepComplete(TAfterStepState state, ThreadSteppingState initialSteppingState)
    {
      if (!state.IsValid())
      {
        ourLogger.Trace("After step state is invalid, continue all threads");
        return StepHandleResult.ContinueExecution;
      }
      
      if (!state.HasQueuedCallbacks(state.Thread.Thread))
        return StepHandleResult.ContinueBreaking;

      ourLogger.Trace("Debugger process has queued callbacks, continue all threads");
      return StepHandleResult.ContinueExecution;
    }
  }
}
