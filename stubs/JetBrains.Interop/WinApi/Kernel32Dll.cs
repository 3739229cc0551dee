// Stand-in for JetBrains.Interop.WinApi's Kernel32Dll: the kernel32 functions the callers use on
// native threads and handles, kept in memory.
using System;
using System.Collections.Generic;

namespace JetBrains.Interop.WinApi
{
  /// <summary>
  /// A handle stands for a thread object; suspend counts are kept per object, so a duplicated
  /// handle suspends and resumes the same thread as its source. A handle never seen before is a
  /// running thread.
  /// </summary>
  public static unsafe class Kernel32Dll
  {
    private static readonly object ourLock = new object();
    private static readonly Dictionary<IntPtr, IntPtr> ourDuplicates = new Dictionary<IntPtr, IntPtr>();
    private static readonly Dictionary<IntPtr, uint> ourSuspendCounts = new Dictionary<IntPtr, uint>();
    private static long ourLastHandle = 0x70000000;

    /// <summary>
    /// Returns the previous suspend count, or uint.MaxValue on failure.
    /// </summary>
    public static uint SuspendThread(void* hThread)
    {
      lock (ourLock)
      {
        var thread = ThreadOf((IntPtr)hThread);
        ourSuspendCounts.TryGetValue(thread, out var count);
        ourSuspendCounts[thread] = count + 1;
        return count;
      }
    }

    /// <summary>
    /// Returns the previous suspend count; a running thread stays running.
    /// </summary>
    public static uint ResumeThread(void* hThread)
    {
      lock (ourLock)
      {
        var thread = ThreadOf((IntPtr)hThread);
        ourSuspendCounts.TryGetValue(thread, out var count);
        if (count > 0)
          ourSuspendCounts[thread] = count - 1;
        return count;
      }
    }

    /// <summary>
    /// The suspend count the thread of the handle has now: 0 while it runs.
    /// </summary>
    public static uint GetSuspendCount(IntPtr hThread)
    {
      lock (ourLock)
      {
        ourSuspendCounts.TryGetValue(ThreadOf(hThread), out var count);
        return count;
      }
    }

    /// <summary>
    /// Makes a new handle to the object of source. Returns nonzero on success.
    /// </summary>
    public static int DuplicateHandle(void* sourceProcess, void* source, void* targetProcess, void** target,
      uint desiredAccess, int bInheritHandle, Constants.DUPLICATE options)
    {
      lock (ourLock)
      {
        var handle = new IntPtr(++ourLastHandle);
        ourDuplicates[handle] = ThreadOf((IntPtr)source);
        *target = (void*)handle;
        return 1;
      }
    }

    private static IntPtr ThreadOf(IntPtr handle)
    {
      return ourDuplicates.TryGetValue(handle, out var source) ? source : handle;
    }
  }
}
