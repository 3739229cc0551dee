// Stand-in for JetBrains.Debugger.CorApi's ICorDebugFrame: one frame of a thread's call stack.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugFrame
  {
    ICorDebugFunction GetFunction();

    /// <summary>
    /// Like GetFunction, but gives null instead of failing when the frame has no function.
    /// </summary>
    ICorDebugFunction GetFunctionSafe();
  }
}
