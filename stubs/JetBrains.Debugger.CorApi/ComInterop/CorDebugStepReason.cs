// Stand-in for JetBrains.Debugger.CorApi's CorDebugStepReason: why a step completed.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public enum CorDebugStepReason
  {
    STEP_NORMAL = 0,
    STEP_RETURN = 1,
    STEP_CALL = 2
  }
}
