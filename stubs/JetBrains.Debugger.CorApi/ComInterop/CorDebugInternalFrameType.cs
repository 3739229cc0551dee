// Stand-in for JetBrains.Debugger.CorApi's CorDebugInternalFrameType: the kind of a runtime-internal
// frame.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  /// <summary>
  /// No member is named by the callers, so none is declared.
  /// </summary>
  public enum CorDebugInternalFrameType
  {
  }
}
