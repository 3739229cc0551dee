// In-memory stand-in for a JetBrains.Debugger.CorApi ICorDebugExceptionObjectCallStackEnum: hands out
// a fixed list of frames in order.
using JetBrains.Debugger.CorApi.ComInterop;

namespace JetBrains.Debugger.CorApi.InMemory
{
  public class CorDebugExceptionObjectCallStackEnum : CorDebugComObject, ICorDebugExceptionObjectCallStackEnum
  {
    private readonly CorDebugExceptionObjectStackFrame[] myFrames;
    private int myNext;

    public CorDebugExceptionObjectCallStackEnum(CorDebugExceptionObjectStackFrame[] frames)
    {
      myFrames = frames;
    }

    /// <summary>
    /// S_FALSE when fewer than count frames were left.
    /// </summary>
    public int Next(uint count, CorDebugExceptionObjectStackFrame[] frames, out uint fetched)
    {
      fetched = 0;
      while (fetched < count && myNext < myFrames.Length)
        frames[fetched++] = myFrames[myNext++];
      return fetched == count ? S_OK : S_FALSE;
    }
  }
}
