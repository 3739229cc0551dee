/*
 * Step handler that returns ContinueExecution when the after-step state reports ContinueOnStepIn,
 * and ContinueBreaking otherwise.
 */
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Client.Steppers;

[DebuggerSessionComponent]
public class ContinueOnStepInStepHandler<TThread, TAfterStepState, TStepContext> :
  IStepHandler<TThread, TAfterStepState, TStepContext>
  where TThread : class
  where TAfterStepState : AfterStepState<TThread, TStepContext>
  where TStepContext : StepContext<TThread>
{
  /// <summary>
  /// One below the highest value: SmartStepIntoHandler uses int.MaxValue and
  /// ShouldStepThroughStepHandler uses int.MaxValue - 2.
  /// </summary>
  public int Priority => int.MaxValue - 1;

  public StepHandleResult TryStepComplete(TAfterStepState state, ThreadSteppingState? initialSteppingState)
  {
    if (state.ContinueOnStepIn())
      return StepHandleResult.ContinueExecution;
    
    return StepHandleResult.ContinueBreaking;
  }
}
