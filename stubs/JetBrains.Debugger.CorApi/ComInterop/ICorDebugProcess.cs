// Stand-in for JetBrains.Debugger.CorApi's ICorDebugProcess: the debuggee process, its threads and
// its memory.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugProcess : ICorDebugController
  {
    int GetID(out int processId);

    int GetThread(int threadId, out ICorDebugThread thread);

    int EnumerateThreads(out ICorDebugThread[] threads);

    int Terminate(uint exitCode);

    int GetHelperThreadID(out int threadId);

    unsafe int ReadMemory(ulong address, uint size, byte* buffer, System.UIntPtr* read);

    int ClearCurrentException(int threadId);

    int IsTransitionStub(ulong address, out int isStub);

    bool IsNotRuntimeThread(int threadId);

    bool TryGetThreadIfExistsAndManaged(int threadId, out ICorDebugThread thread);
  }
}
