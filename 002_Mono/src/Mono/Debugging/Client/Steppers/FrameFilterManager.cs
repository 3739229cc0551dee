/*
 * Step handler that passes the stepped thread's top frame to each injected frame filter and
 * returns StepOut as soon as one filter wants the frame skipped. Filters are tried in enumeration
 * order and the first match wins. If there is no top frame, or no filter matches, it returns
 * ContinueBreaking.
 */
using System.Collections.Generic;
using JetBrains.Util;
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Client.Steppers;

[DebuggerSessionComponent]
public class FrameFilterManager<TThread, TAfterStepState, TStepContext>(
  IEnumerable<IFrameFilter> frameFilters,
  ILogger logger)
  : IStepHandler<TThread, TAfterStepState, TStepContext>
  where TThread : class
  where TAfterStepState : AfterStepState<TThread, TStepContext>
  where TStepContext : StepContext<TThread>
{
  public int Priority => 200;

  public StepHandleResult TryStepComplete(TAfterStepState state, ThreadSteppingState? initialSteppingState)
  {
    var frame = state.Thread.CallStack.TopFrame;
    if (frame == null)
      return StepHandleResult.ContinueBreaking;
    
    foreach (var frameFilter in frameFilters)
    {
      logger.Trace($"Try frame filter {frameFilter.GetType()}");
      if (frameFilter.SkipFrame(frame))
      {
        logger.Trace($"Skipped frame due to {frameFilter.GetType()}");
        return StepHandleResult.StepOut;
      }
    }

    return StepHandleResult.ContinueBreaking;
  }
}
