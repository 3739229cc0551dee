// In-memory stand-in for a JetBrains.Debugger.CorApi ICorDebugILFrame: a frame of a function stopped
// at an IL offset.
using JetBrains.Debugger.CorApi.ComInterop;

namespace JetBrains.Debugger.CorApi.InMemory
{
  public class CorDebugILFrame : CorDebugFrame, ICorDebugILFrame
  {
    public CorDebugILFrame(ICorDebugFunction function, uint ilOffset) : base(function)
    {
      ILOffset = ilOffset;
    }

    public uint ILOffset { get; set; }

    public CorDebugMappingResult MappingResult { get; set; } = CorDebugMappingResult.MAPPING_EXACT;

    /// <summary>
    /// What SetIP answers; with a failing HRESULT the offset stays where it was.
    /// </summary>
    public int SetIPResult { get; set; } = S_OK;

    public int GetIP(out uint offset, out CorDebugMappingResult mappingResult)
    {
      offset = ILOffset;
      mappingResult = MappingResult;
      return S_OK;
    }

    public unsafe int GetIP(uint* offset, CorDebugMappingResult* mappingResult)
    {
      if (offset != null)
        *offset = ILOffset;
      if (mappingResult != null)
        *mappingResult = MappingResult;
      return S_OK;
    }

    public (uint, ILFrameIPMappingResult) GetIPAndMappingResult()
    {
      return (ILOffset, (ILFrameIPMappingResult) MappingResult);
    }

    public int SetIP(uint offset)
    {
      if (SetIPResult >= 0)
        ILOffset = offset;
      return SetIPResult;
    }
  }
}
