// Stand-in for JetBrains.Debugger.CorApi's ICorDebugStackWalk: a walk over the frames of a thread.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugStackWalk
  {
    /// <summary>
    /// Moves to the caller's frame; fails when there is none.
    /// </summary>
    int Next();

    int GetFrame(out ICorDebugFrame frame);

    /// <summary>
    /// Copies the native CONTEXT of the current frame into contextBuf, at most contextBufSize bytes.
    /// </summary>
    int GetContext(uint contextFlags, uint contextBufSize, out uint contextSize, byte[] contextBuf);
  }
}
