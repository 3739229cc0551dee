// Stand-in for JetBrains.Debugger.CorApi's ICorDebugAppDomain: an application domain of the
// debuggee.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugAppDomain
  {
  }
}
