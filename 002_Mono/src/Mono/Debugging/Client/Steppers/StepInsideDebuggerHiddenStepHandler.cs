/*
 * Step handler that acts only when the stop is debugger-hidden. Outside user code it asks for a
 * step out, and inside user code it asks for a range step into. Any other stop passes on to later
 * handlers.
 */
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Client.Steppers
{
  [DebuggerSessionComponent]
  public class StepInsideDebuggerHiddenStepHandler<TThread, TAfterStepState, TStepContext>
    : IStepHandler<TThread, TAfterStepState, TStepContext>
    where TThread : class
    where TStepContext : StepContext<TThread>
    where TAfterStepState : AfterStepState<TThread, TStepContext>
  {
    /// <summary>
    /// Near the maximum, so it runs almost first.
    /// </summary>
    public int Priority => int.MaxValue - 1;

    public StepHandleResult TryStepComplete(TAfterStepState state, ThreadSteppingState initialSteppingState)
    {
      if (!state.IsDebuggerHidden())
        return StepHandleResult.ContinueBreaking;

      // Step out until a non-hidden frame is encountered.
      return !state.IsUserCode() ? StepHandleResult.StepOut : StepHandleResult.StepRangeInto;
    }
  }
}
