// Stand-in for JetBrains.Debugger.CorApi's ICorDebugExceptionObjectValue: an exception object and
// the stack it was thrown from.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugExceptionObjectValue
  {
    int EnumerateExceptionCallStack(out ICorDebugExceptionObjectCallStackEnum callStackEnum);
  }
}
