// Stand-in for JetBrains.Debugger.CorApi's ICorDebugChain: a run of frames of one kind on a
// thread's stack.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugChain
  {
    int GetReason(out CorDebugChainReason reason);

    int GetCaller(out ICorDebugChain chain);

    int GetRegisterSet(out ICorDebugRegisterSet registers);
  }
}
