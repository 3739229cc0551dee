/*
 * Wraps a frame of the debugging API and forwards function lookups to it. Create maps a null frame
 * to null, and the private constructor leaves Create as the only way to make one.
 */
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;

namespace Mono.Debugging.Win32.Frames
{
  public class CorFrame : ICorFrame
  {
    private CorFrame([NotNull] ICorDebugFrame frame)
    {
      CorDebugFrame = frame;
    }

    public ICorDebugFrame CorDebugFrame { get; }

    public ICorDebugFunction GetFunction() => CorDebugFrame.GetFunction();

    public ICorDebugFunction GetFunctionSafe() => CorDebugFrame.GetFunctionSafe();

    [CanBeNull]
    public static CorFrame Create([CanBeNull] ICorDebugFrame frame) => frame == null ? null : new CorFrame(frame);
  }
}
