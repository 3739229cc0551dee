// In-memory stand-in for a JetBrains.Debugger.CorApi ICorDebugFrame: a frame of a function with no IL
// position, such as a native one.
using JetBrains.Debugger.CorApi.ComInterop;

namespace JetBrains.Debugger.CorApi.InMemory
{
  public class CorDebugFrame : CorDebugComObject, ICorDebugFrame
  {
    public CorDebugFrame(ICorDebugFunction function)
    {
      Function = function;
    }

    /// <summary>
    /// May be null for a frame without a function.
    /// </summary>
    public ICorDebugFunction Function { get; set; }

    /// <summary>
    /// The native CONTEXT bytes of the frame, or null.
    /// </summary>
    public byte[] Context { get; set; }

    public ICorDebugFunction GetFunction()
    {
      return Function;
    }

    public ICorDebugFunction GetFunctionSafe()
    {
      return Function;
    }
  }
}
