using Mono.Debugging.Autofac;

namespace Mono.Debugging.Client.Steppers;

[DebuggerSessionComponent]
public class RetryStepIntoStepHandler<TThread, TAfterStepState, TStepContext>
  : IStepHandler<TThread, TAfterStepState, TStepContext>
  where TThread : class
  where TAfterStepState : AfterStepState<TThread, TStepContext>
  where TStepContext : StepContext<TThread>
{
  /// <summary>
  /// Lowest priority, so every other handler gets the chance to decide first.
  /// </summary>
  public int Priority => int.MinValue;

  public StepHandleResult TryStepComplete(TAfterStepState state, ThreadSteppingState? initialSteppingState)
  {
    // Mono debugger inside async state machine redirects step into to the next option: step over until the end
    // of the method, then starts stepping again. This handler fixes this behavior by checking that during
    // step into we jumped somewhere rather than into complete other location. If we didn't, retry stepping.
    if (initialSteppingState is
        {
          // Only applies when an into-step recorded its starting sequence point; record equality
          // compares token, offset range and frame count.
          IsInto: true,
          InitialSequencePointState: { } initialSequencePointState
        }
        && initialSequencePointState == state.GetSequencePointState()
       )
      return StepHandleResult.StepRangeInto;

    return StepHandleResult.ContinueBreaking;
  }
}
