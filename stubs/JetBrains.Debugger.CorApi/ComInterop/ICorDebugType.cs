// Stand-in for JetBrains.Debugger.CorApi's ICorDebugType: a runtime type of the debuggee.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugType
  {
  }
}
