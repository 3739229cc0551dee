// Stand-in for JetBrains.Debugger.CorApi's ICorDebugStepper: steps a thread through code.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugStepper
  {
    /// <summary>
    /// Steps until the thread leaves the given IL ranges; stepIn says whether calls are stepped
    /// into.
    /// </summary>
    int StepRange(bool stepIn, COR_DEBUG_STEP_RANGE[] ranges);

    /// <summary>
    /// Steps until the thread returns to the caller of the current frame.
    /// </summary>
    int StepOut();

    int SetUnmappedStopMask(CorDebugUnmappedStop mask);

    int SetInterceptMask(CorDebugIntercept mask);

    int Deactivate();
  }
}
