using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;

namespace Mono.Debugging.Win32.Frames
{
  /// <summary>
  /// A frame of a thread's call stack, over the runtime's frame.
  /// </summary>
  public interface ICorFrame
  {
    [NotNull]
    ICorDebugFrame CorDebugFrame { get; }

    ICorDebugFunction GetFunction();

    /// <summary>
    /// Null when the frame has no function.
    /// </summary>
    [CanBeNull]
    ICorDebugFunction GetFunctionSafe();
  }
}
