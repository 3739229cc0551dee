using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Interop.WinApi;
using JetBrains.Util;
using Mono.Debugging.Win32.MixedMode.LLDBCommands;

namespace Mono.Debugging.Win32.MixedMode
{
  /// <summary>
  /// Takes the runtime's native debug events and hands them to the events thread, which passes
  /// them on to LLDB.
  /// </summary>
  public class UnManagedCallbackHandler : ICorDebugUnmanagedCallback
  {
    private readonly MixedModeEventsProcessingThread myProcessingThread;
    private readonly ILogger myLogger;

    public UnManagedCallbackHandler(MixedModeEventsProcessingThread processingThread, ILogger logger)
    {
      myProcessingThread = processingThread;
      myLogger = logger;
    }

    public int DebugEvent(DEBUG_EVENT debugEvent, bool outOfBand)
    {
      myLogger.Trace($"{DebugEventUtil.Present(debugEvent)}, out of band: {outOfBand}");
      myProcessingThread.AddWindowsEvent(debugEvent, outOfBand);
      return 0;
    }
  }
}
