// Stand-in for JetBrains.Debugger.CorApi's ICorDebugFrameEx: holds the kind of frame that frame
// snapshots record.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public static class ICorDebugFrameEx
  {
    /// <summary>
    /// No member is named by the callers, so none is declared.
    /// </summary>
    public enum CorFrameType
    {
    }
  }
}
