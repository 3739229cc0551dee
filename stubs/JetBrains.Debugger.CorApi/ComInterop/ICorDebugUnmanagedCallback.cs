// Stand-in for JetBrains.Debugger.CorApi's ICorDebugUnmanagedCallback: receives the native debug
// events of a process debugged in mixed mode.
using JetBrains.Interop.WinApi;

namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugUnmanagedCallback
  {
    /// <summary>
    /// An in-band event leaves the process stopped until Continue(0); an out-of-band one until
    /// Continue(1).
    /// </summary>
    int DebugEvent(DEBUG_EVENT debugEvent, bool outOfBand);
  }
}
