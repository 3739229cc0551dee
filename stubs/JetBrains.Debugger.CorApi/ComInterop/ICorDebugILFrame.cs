// Stand-in for JetBrains.Debugger.CorApi's ICorDebugILFrame: a frame running IL code, with its IL
// offset.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugILFrame : ICorDebugFrame
  {
    int GetIP(out uint offset, out CorDebugMappingResult mappingResult);

    /// <summary>
    /// Either pointer may be null when the caller does not want that value.
    /// </summary>
    unsafe int GetIP(uint* offset, CorDebugMappingResult* mappingResult);

    (uint, ILFrameIPMappingResult) GetIPAndMappingResult();

    int SetIP(uint offset);
  }
}
