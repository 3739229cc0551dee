// Stand-in for JetBrains.Debugger.CorApi's ICorDebugThread3: starts a stack walk on a thread.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugThread3
  {
    int CreateStackWalk(out ICorDebugStackWalk stackWalk);
  }
}
