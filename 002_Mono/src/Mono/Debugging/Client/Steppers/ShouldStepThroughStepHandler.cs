/*
 * Step handler that returns StepRangeInto when the state marks the location as step-through, or
 * when any injected custom handler asks for it; otherwise it returns ContinueBreaking.
 */
using System.Collections.Generic;
using System.Linq;
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Client.Steppers;

[DebuggerSessionComponent]
public class ShouldStepThroughStepHandler<TThread, TAfterStepState, TStepContext>
  : IStepHandler<TThread, TAfterStepState, TStepContext>
  where TThread : class
  where TAfterStepState : AfterStepState<TThread, TStepContext>
  where TStepContext : StepContext<TThread>
{
  public int Priority => int.MaxValue - 2;

  [Injected]
  public IEnumerable<ICustomShouldStepThroughHandler<TThread, TAfterStepState, TStepContext>> CustomHandlers {
    get;
    protected internal set;
  }

  public StepHandleResult TryStepComplete(TAfterStepState state, ThreadSteppingState? initialSteppingState)
  {
    // The state is checked first, and Any stops at the first custom handler that returns true.
    // CustomHandlers must be injected before this runs.
    if (state.IsDebuggerStepThrough() || CustomHandlers.Any(handler => handler.ShouldStepThrough(state)))
      return StepHandleResult.StepRangeInto;
    
    return StepHandleResult.ContinueBreaking;
  }
}
