/*
 * Stops the runtime process on construction and continues it on Dispose, so a using block keeps
 * the process stopped for its duration.
 */
using System;
using JetBrains.Debugger.CorApi;
using JetBrains.Debugger.CorApi.ComInterop;

namespace Mono.Debugging.Win32.MixedMode;

public readonly struct SynchronizeCorProcessCookie : IDisposable
{
    private readonly ICorDebugProcess myProcess;

    public SynchronizeCorProcessCookie(ICorDebugProcess process)
    {
        myProcess = process;
        ((ICorDebugController)myProcess).Stop(0);
    }

    public void Dispose()
    {
        ((ICorDebugController)myProcess).Continue(0);
    }
}
