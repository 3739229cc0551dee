// Stand-in for JetBrains.Debugger.CorApi's CorDebugExceptionObjectStackFrame: one frame of an
// exception's stack.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public struct CorDebugExceptionObjectStackFrame
  {
    public ulong ip;
  }
}
