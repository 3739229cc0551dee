// Stand-in for JetBrains.Debugger.CorApi's ICorDebugValue: a value in the debuggee.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugValue
  {
    ICorDebugType GetExactType();

    /// <summary>
    /// Like GetExactType, but reports a failure through the result instead of throwing.
    /// </summary>
    int GetExactTypeSafe(out ICorDebugType type);

    /// <summary>
    /// The exception object behind this value, following a reference; null when it is none.
    /// </summary>
    ICorDebugExceptionObjectValue GetCorDebugExceptionObjectValue();
  }
}
