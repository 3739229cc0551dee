// Stand-in for JetBrains.Interop.WinApi's DEBUG_EVENT: a native debug event, with the parts of its
// union that the callers read.
using System.Runtime.InteropServices;

namespace JetBrains.Interop.WinApi
{
  public unsafe struct DEBUG_EVENT
  {
    /// <summary>
    /// A Constants.DebugEventCode value; it says which member of u is filled.
    /// </summary>
    public uint dwDebugEventCode;
    public uint dwProcessId;
    public uint dwThreadId;
    public Union u;

    [StructLayout(LayoutKind.Explicit)]
    public struct Union
    {
      [FieldOffset(0)] public EXCEPTION_DEBUG_INFO Exception;
      [FieldOffset(0)] public CREATE_THREAD_DEBUG_INFO CreateThread;
      [FieldOffset(0)] public CREATE_PROCESS_DEBUG_INFO CreateProcessInfo;
      [FieldOffset(0)] public LOAD_DLL_DEBUG_INFO LoadDll;
    }

    public struct EXCEPTION_DEBUG_INFO
    {
      public EXCEPTION_RECORD ExceptionRecord;

      /// <summary>
      /// 1 for a first-chance exception, 0 otherwise.
      /// </summary>
      public uint dwFirstChance;
    }

    public struct EXCEPTION_RECORD
    {
      public uint ExceptionCode;
      public void* ExceptionAddress;
    }

    public struct CREATE_THREAD_DEBUG_INFO
    {
      public void* hThread;
    }

    public struct CREATE_PROCESS_DEBUG_INFO
    {
      public void* hFile;
      public void* hProcess;
      public void* hThread;
    }

    public struct LOAD_DLL_DEBUG_INFO
    {
      public void* hFile;
    }
  }
}
