// Stand-in for JetBrains.Debugger.CorApi's COR_DEBUG_STEP_RANGE: an IL range to step through, end
// excluded.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public struct COR_DEBUG_STEP_RANGE
  {
    public uint startOffset;
    public uint endOffset;
  }
}
