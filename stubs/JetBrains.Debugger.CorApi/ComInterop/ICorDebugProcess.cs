// Stand-in for JetBrains.Debugger.CorApi's ICorDebugProcess: the debuggee process, its threads and
// its memory.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugProcess : ICorDebugController
  {
    int GetID(out int processId);

    /// <summary>
    /// Registers the receiver of the process's managed debug events.
    /// </summary>
    int SetManagedHandler(ICorDebugManagedCallback callback);

    int GetThread(int threadId, out ICorDebugThread thread);

    int EnumerateThreads(out ICorDebugThread[] threads);

    int Terminate(uint exitCode);

    int GetHelperThreadID(out int threadId);

    unsafe int ReadMemory(ulong address, uint size, byte* buffer, System.UIntPtr* read);

    unsafe int WriteMemory(ulong address, uint size, byte* buffer, System.UIntPtr* written);

    /// <summary>
    /// Copies the native CONTEXT of a thread, managed or not, into context.
    /// </summary>
    int GetThreadContext(int threadId, uint contextSize, byte[] context);

    int SetThreadContext(int threadId, uint contextSize, byte[] context);

    /// <summary>
    /// True for a 32-bit process on 64-bit Windows, whose threads have WOW64 contexts.
    /// </summary>
    bool IsWow64Process();

    /// <summary>
    /// Native debug events of the process go to callback (mixed mode).
    /// </summary>
    int SetUnmanagedHandler(ICorDebugUnmanagedCallback callback);

    int ClearCurrentException(int threadId);

    int IsTransitionStub(ulong address, out int isStub);

    bool IsNotRuntimeThread(int threadId);

    bool TryGetThreadIfExistsAndManaged(int threadId, out ICorDebugThread thread);
  }
}
