// Stand-in for JetBrains.Debugger.CorApi's ICorDebugController: stops and continues the debuggee.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugController
  {
    int Stop(uint timeout);

    /// <summary>
    /// isOutOfBand is 1 to continue from an out-of-band event, 0 otherwise.
    /// </summary>
    int Continue(int isOutOfBand);

    bool IsRunning();

    bool HasQueuedCallbacks(ICorDebugThread thread);
  }
}
