// Stand-in for JetBrains.Interop.WinApi's Constants: Win32 constants of the debugging API.
namespace JetBrains.Interop.WinApi
{
  public static class Constants
  {
    public enum DebugEventCode : uint
    {
      EXCEPTION_DEBUG_EVENT = 1,
      CREATE_THREAD_DEBUG_EVENT = 2,
      CREATE_PROCESS_DEBUG_EVENT = 3,
      EXIT_THREAD_DEBUG_EVENT = 4,
      EXIT_PROCESS_DEBUG_EVENT = 5,
      LOAD_DLL_DEBUG_EVENT = 6,
      UNLOAD_DLL_DEBUG_EVENT = 7,
      OUTPUT_DEBUG_STRING_EVENT = 8,
      RIP_EVENT = 9
    }

    public enum DebugContinueStatus : uint
    {
      DBG_CONTINUE = 0x00010002,
      DBG_EXCEPTION_NOT_HANDLED = 0x80010001
    }

    /// <summary>
    /// Only DUPLICATE_SAME_ACCESS is declared here; Win32 also defines DUPLICATE_CLOSE_SOURCE as
    /// 0x1.
    /// </summary>
    public enum DUPLICATE : uint
    {
      DUPLICATE_SAME_ACCESS = 0x2
    }
  }
}
