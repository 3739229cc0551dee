/*
 * Declares one callback, BeforeStepRange, that receives a StepContext, an isInto flag and a step
 * range.
 */
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Win32.Steppers.Impl;

namespace Mono.Debugging.Win32.Steppers
{
  public interface IStepperRangeListener
  {
    void BeforeStepRange(StepContext ctx, bool isInto, COR_DEBUG_STEP_RANGE range);
  }
}
