using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Win32.Steppers.Impl;

namespace Mono.Debugging.Win32.Steppers
{
  /// <summary>
  /// Base stepper interface. Implement it for your steppers.
  /// <c>StepContext</c> used to reduce BL. Remember that there maybe more than one thread and one frame.
  /// </summary>
  public interface IStepper
  {
    /// <summary>
    /// Does step(call StepX on StepContext). Shall return true if did.
    /// </summary>
    bool TryStep(StepContext ctx, bool isInto);
    
    /// <summary>
    /// Does step out(to previous frame). Shall return true if did.
    /// </summary>
    bool TryStepOut(StepContext ctx);

    /// <summary>
    /// Call after step. Shall return true if this stepper caused step.
    /// </summary>
    bool TryStepComplete(StepContext ctx, CorDebugStepReason stepReason);
  }
}
