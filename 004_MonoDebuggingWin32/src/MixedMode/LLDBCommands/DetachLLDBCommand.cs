/*
 * Turns a detach request into a detach event on the mixed-mode events processing thread, and
 * reports success without waiting for it to run.
 */
#nullable enable
using JetBrains.Interop.WinApi;

namespace Mono.Debugging.Win32.MixedMode.LLDBCommands;

public class DetachLLDBCommand : LLDBHelperCommandBase<DotnetDebuggerRequest.Detach, bool>
{
    private MixedModeEventsProcessingThread mySessionProcessThread;
        
    public DetachLLDBCommand(MixedModeEventsProcessingThread processingThread)
    {
        mySessionProcessThread = processingThread;
    }

    public override bool Execute(DotnetDebuggerRequest.Detach arg)
    {
        mySessionProcessThread.AddLLDBDetachEvent();
        return true;
    }

    public override bool RequiresMainThread => false;
}
