// In-memory stand-in for a JetBrains.Debugger.CorApi ICorDebugStackWalk: a position in a copy of a
// thread's frames.
using System.Collections.Generic;
using JetBrains.Debugger.CorApi.ComInterop;

namespace JetBrains.Debugger.CorApi.InMemory
{
  public class CorDebugStackWalk : CorDebugComObject, ICorDebugStackWalk
  {
    public CorDebugStackWalk(IReadOnlyList<CorDebugFrame> frames)
    {
      Frames = frames;
    }

    public IReadOnlyList<CorDebugFrame> Frames { get; }

    /// <summary>
    /// Index in Frames of the current frame; 0 is the top frame.
    /// </summary>
    public int Position { get; private set; }

    public int Next()
    {
      if (Position + 1 >= Frames.Count)
        return E_FAIL;
      Position++;
      return S_OK;
    }

    public int GetFrame(out ICorDebugFrame frame)
    {
      frame = Position < Frames.Count ? Frames[Position] : null;
      return frame != null ? S_OK : E_FAIL;
    }

    /// <summary>
    /// Fails when the current frame has no Context.
    /// </summary>
    public int GetContext(uint contextFlags, uint contextBufSize, out uint contextSize, byte[] contextBuf)
    {
      var context = Position < Frames.Count ? Frames[Position].Context : null;
      contextSize = 0;
      if (context == null)
        return E_FAIL;
      contextSize = (uint) System.Math.Min(System.Math.Min(contextBufSize, context.Length), contextBuf.Length);
      System.Array.Copy(context, contextBuf, contextSize);
      return S_OK;
    }
  }
}
