// Stand-in for JetBrains.Debugger.CorApi's CorDebugMappingResult: how exactly an IL offset was
// mapped from native code.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public enum CorDebugMappingResult
  {
    MAPPING_EXACT = 0x10,

    // The callers use both spellings of the exact mapping.
    MappingExact = MAPPING_EXACT,
    MappingApproximate = 0x20
  }
}
