// Stand-in for JetBrains.Interop.WinApi's Kernel32Dll: the kernel32 functions the callers use on
// native threads and handles.
using System;

namespace JetBrains.Interop.WinApi
{
  /// <summary>
  /// These need Windows, so each throws NotSupportedException here.
  /// </summary>
  public static unsafe class Kernel32Dll
  {
    /// <summary>
    /// Returns the previous suspend count, or uint.MaxValue on failure.
    /// </summary>
    public static uint SuspendThread(void* hThread)
    {
      throw NotOnThisPlatform(nameof(SuspendThread));
    }

    public static uint ResumeThread(void* hThread)
    {
      throw NotOnThisPlatform(nameof(ResumeThread));
    }

    /// <summary>
    /// Returns nonzero on success.
    /// </summary>
    public static int DuplicateHandle(void* sourceProcess, void* source, void* targetProcess, void** target,
      uint desiredAccess, int bInheritHandle, Constants.DUPLICATE options)
    {
      throw NotOnThisPlatform(nameof(DuplicateHandle));
    }

    private static Exception NotOnThisPlatform(string function)
    {
      return new NotSupportedException($"kernel32's {function} needs Windows.");
    }
  }
}
