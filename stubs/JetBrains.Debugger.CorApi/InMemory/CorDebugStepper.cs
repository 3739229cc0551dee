// In-memory stand-in for a JetBrains.Debugger.CorApi ICorDebugStepper: records the step it was asked
// for and whether it is active.
using JetBrains.Debugger.CorApi.ComInterop;

namespace JetBrains.Debugger.CorApi.InMemory
{
  public class CorDebugStepper : CorDebugComObject, ICorDebugStepper
  {
    public CorDebugStepper(CorDebugThread thread)
    {
      Thread = thread;
    }

    public CorDebugThread Thread { get; }

    /// <summary>
    /// Set by StepRange, cleared by Deactivate.
    /// </summary>
    public bool IsActive { get; private set; }

    public bool StepIn { get; private set; }

    /// <summary>
    /// The ranges of the last StepRange, or null before any.
    /// </summary>
    public COR_DEBUG_STEP_RANGE[] Ranges { get; private set; }

    public int StepRangeCount { get; private set; }

    public CorDebugUnmappedStop UnmappedStopMask { get; private set; }

    public CorDebugIntercept InterceptMask { get; private set; }

    public int StepRange(bool stepIn, COR_DEBUG_STEP_RANGE[] ranges)
    {
      StepIn = stepIn;
      IsStepOut = false;
      Ranges = ranges;
      StepRangeCount++;
      IsActive = true;
      return S_OK;
    }

    /// <summary>
    /// The last step asked for was a step out.
    /// </summary>
    public bool IsStepOut { get; private set; }

    public int StepOut()
    {
      IsStepOut = true;
      StepRangeCount++;
      IsActive = true;
      return S_OK;
    }

    public int SetUnmappedStopMask(CorDebugUnmappedStop mask)
    {
      UnmappedStopMask = mask;
      return S_OK;
    }

    public int SetInterceptMask(CorDebugIntercept mask)
    {
      InterceptMask = mask;
      return S_OK;
    }

    public int Deactivate()
    {
      IsActive = false;
      return S_OK;
    }
  }
}
