// Stand-in for JetBrains.Debugger.CorApi's ILFrameIPMappingResult: the mapping part of an IL
// frame's position.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  /// <summary>
  /// No member is named by the callers, so none is declared; the values are those of
  /// CorDebugMappingResult.
  /// </summary>
  public enum ILFrameIPMappingResult
  {
  }
}
