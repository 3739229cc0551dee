/*
 * Answers a thread-context request with the register context of the given thread. If the managed
 * runtime is not loaded yet, or the runtime does not own the thread, the context is read directly
 * by thread id. Otherwise it comes from a runtime stack walk of that thread, after a top internal
 * frame is skipped on exception. Some failures yield an empty context, whose 64-bit or WOW64
 * layout follows the context processor. SendRequest writes the answer into the memory mapper
 * according to its concrete type.
 */
using System;
using System.Runtime.InteropServices;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Diagnostics;
using JetBrains.Interop.WinApi;
using JetBrains.UI.Interop;
using JetBrains.Util;
using Mono.Debugging.Win32.ThreadContexts;
using Mono.Debugging.Win32.ThreadContexts.WOW64;
using Mono.Debugging.Win32.ThreadContexts.X64;

namespace Mono.Debugging.Win32.MixedMode.LLDBCommands;

public class GetThreadNativeContext : LLDBHelperCommandBase<DotnetDebuggerRequest.GetThreadContext, IContext>
{
    private CorDebuggerSession mySession;
    private ILogger myLogger;

    public GetThreadNativeContext(CorDebuggerSession session, ILogger logger)
    {
        mySession = session;
        myLogger = logger;
    }
        
    public override IContext Execute(DotnetDebuggerRequest.GetThreadContext arg)
    {
        // The empty fallback is built first, so that every failure path returns the layout the
        // processor would produce.
        var emptyContext = ContextProcessorUtils.Is64Bit(mySession.CorContextProcessor)
            ? (IContext)default(Context64)
            : default(ContextWOW64);

        // The runtime calls take the id narrowed to int, while the direct read below passes it as
        // uint.
        var runtimeThreadId = (int)arg.ThreadId;

        var isNonClrThread = mySession.CorProcess.IsNotRuntimeThread(runtimeThreadId);

        if (!mySession.IsManagedRuntimeLoaded || isNonClrThread)
        {
            try
            {
                return mySession.CorContextProcessor.GetThreadContext(
                    (uint)arg.ThreadId, 
                    mySession.CorProcess,
                    ContextFlagsMask.CONTEXT_ALL
                ).NotNull();
            }
            catch (COMException ex) when (ex.HResult == unchecked((int)0x80070057))
            {
                // Instead of throwing, we just return empty context. This results in just
                // losing a little bit of functionality (losing information about registers).
                myLogger.Warn($"Exception when getting thread context for ${arg.ThreadId} thread. Returning empty context, error: {ex.Message}.");
                return emptyContext;
            }
        }

        int hresult = mySession.CorProcess.GetThread(runtimeThreadId, out var thread);
        HResultsEx.AssertSucceeded(hresult);
            
        // When CreateStackWalk reports a bad thread state, no frames can be walked, so the empty
        // context is returned.
        if (thread.QueryInterface<ICorDebugThread3>().CreateStackWalk(out var walk) == HResult.CORDBG_E_BAD_THREAD_STATE)
        {
            return emptyContext;
        }
            
        CorMixedModeUtils.WalkToSkipTopInternalFrameOnException(mySession, thread, walk);
            
        return mySession.CorContextProcessor.GetThreadContext(walk, ContextFlagsMask.CONTEXT_ALL);
    }

    public override void SendRequest(object arg, MemoryMapperManager manager)
    {
        switch (arg)
        {
            case Context64 context64:
                manager.SetAnswerContext<Context64>(context64);
                return;
            case ContextWOW64 context64Wow64:
                manager.SetAnswerContext<ContextWOW64>(context64Wow64);
                return;
        }
    }
}
