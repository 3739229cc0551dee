// Stand-in for JetBrains.Debugger.CorApi's ICorDebugThread: a managed thread of the debuggee.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugThread
  {
    uint GetThreadId();

    ICorDebugProcess GetProcess();

    /// <summary>
    /// The top frame of the call stack, or null when the thread has none.
    /// </summary>
    ICorDebugFrame GetActiveFrame();

    int GetActiveChain(out ICorDebugChain chain);

    int CreateStepper(out ICorDebugStepper stepper);

    /// <summary>
    /// The exception the thread is throwing, or null.
    /// </summary>
    ICorDebugValue GetCurrentException();

    /// <summary>
    /// Returns this thread as T; throws when it does not implement T.
    /// </summary>
    T QueryInterface<T>() where T : class;
  }
}
