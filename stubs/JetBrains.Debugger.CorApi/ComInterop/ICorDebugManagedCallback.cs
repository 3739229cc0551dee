// Stand-in for JetBrains.Debugger.CorApi's ICorDebugManagedCallback: receives the managed debug
// events of a process; only the step complete is fed here.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugManagedCallback
  {
    /// <summary>
    /// A step of the stepper ended on the thread; the process stays stopped until Continue.
    /// </summary>
    int StepComplete(ICorDebugThread thread, ICorDebugStepper stepper, CorDebugStepReason reason);
  }
}
