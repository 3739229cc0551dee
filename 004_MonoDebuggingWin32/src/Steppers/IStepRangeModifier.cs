using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Win32.Steppers.Impl;

namespace Mono.Debugging.Win32.Steppers
{
  /// <summary>
  /// Stepper which used as additional hack.
  /// This Interface describes Hack, which defines rules for having been picked up by NormalStepper 
  /// which taken line steps from proper previous position.
  /// </summary>
  public interface IStepRangeModifier
  {
    /// <summary>
    /// Returns true if it changed the range and stepped, letting a normal line step start from an
    /// earlier position.
    /// </summary>
    bool ModifyAndTryStep(StepContext ctx, ref COR_DEBUG_STEP_RANGE range);
  }
}
