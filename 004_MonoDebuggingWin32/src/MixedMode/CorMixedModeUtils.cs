/*
 * Builds and adapts Win32 DEBUG_EVENT values so a mixed-mode debugger session can pass native
 * events to an lldb process. Both GetExceptionDebugEventFromThread overloads read a thread
 * context, one through a stack walk and one by thread id, plus the process id from the session's
 * CorProcess, and hand them to a private builder whose exception address is the context's
 * instruction pointer. PrepareEventForLldb copies the handles an event carries into the lldb
 * process. The other helpers raise a native stop event for the client, walk a stack to the frame
 * that threw a managed exception, and step past a native breakpoint hit during evaluation.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.Diagnostics;
using JetBrains.Interop.WinApi;
using JetBrains.UI.Interop;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Client.MixedMode;
using Mono.Debugging.Win32.ThreadContexts;
using CorDebuggerSession = Mono.Debugging.Win32.CorDebuggerSession;

namespace Mono.Debugging.Win32.MixedMode
{
  public static class CorMixedModeUtils
  {
    static readonly ILogger ourMyLogger = Logger.GetLogger(typeof(CorMixedModeUtils));

    public static DEBUG_EVENT GetExceptionDebugEventFromThread(this CorDebuggerSession session,
      ICorDebugThread corDebugThread, JetBrains.Interop.Windows.Declarations.Constants.DebugExceptionCode exceptionCode,
      bool isFirstChance)
    {
      ICorDebugStackWalk iCorDebugStackWalk;
      // The stack walk starts at the thread's top frame; CreateStackWalk is reached through
      // ICorDebugThread3, so the thread must support that interface.
      corDebugThread.QIStrong<ICorDebugThread3>().CreateStackWalk(out iCorDebugStackWalk).AssertSucceeded();
      // This must run before the context is read, so that when the session is stopped on an
      // exception the context comes from the throwing frame rather than from the top frame.
      WalkToSkipTopInternalFrameOnException(session, corDebugThread, iCorDebugStackWalk);
      // Unlike the thread-id overload, this requests the full register set (CONTEXT_ALL), not just
      // control registers.
      var context =
        session.CorContextProcessor.GetThreadContext(iCorDebugStackWalk, ContextFlagsMask.CONTEXT_ALL);
      int processId;
      session.CorProcess.GetID(out processId).AssertSucceeded();
      return ExceptionDebugEventFromThread(corDebugThread.GetThreadId(), (uint)processId, exceptionCode, isFirstChance,
        context);
    }

    public static DEBUG_EVENT GetExceptionDebugEventFromThread(this CorDebuggerSession session, uint threadId,
      JetBrains.Interop.Windows.Declarations.Constants.DebugExceptionCode exceptionCode, bool isFirstChance)
    {
      // No stack walk here: the context is the thread's current one, and control registers are
      // enough to supply the instruction pointer.
      var context = session.CorContextProcessor.GetThreadContext(threadId, session.CorProcess,
        ContextFlagsMask.CONTEXT_CONTROL).NotNull();
      session.CorProcess.GetID(out int processId).AssertSucceeded();
      return ExceptionDebugEventFromThread(threadId, (uint)processId, exceptionCode, isFirstChance, context);
    }

    static unsafe DEBUG_EVENT ExceptionDebugEventFromThread(uint threadId, uint processId,
      JetBrains.Interop.Windows.Declarations.Constants.DebugExceptionCode exceptionCode, bool isFirstChance,
      IContext threadContext)
    {
      // Only the event code, exception code, first-chance flag and ids are set; fields not named
      // here keep their default values.
      var result = new DEBUG_EVENT
      {
        dwDebugEventCode = (uint)Constants.DebugEventCode.EXCEPTION_DEBUG_EVENT,
        u =
        {
          Exception =
          {
            ExceptionRecord =
            {
              ExceptionCode = (uint)exceptionCode,
            },
            dwFirstChance = (uint)(isFirstChance ? 1 : 0)
          }
        },
        dwThreadId = threadId,
        dwProcessId = processId
      };
      // For example, a context IP of 0x401000 gives ExceptionAddress 0x401000, and the log shows
      // it padded to eight hex digits as 0x00401000.
      result.u.Exception.ExceptionRecord.ExceptionAddress = (void*)threadContext.GetIp();
      ourMyLogger.Info(
        $"Sending exception event to lldb, exception address is 0x{threadContext.GetIp():x8}");
      return result;
    }

    public static CorMixedModeHost AsCor(this IMixedModeHost host)
    {
      // A direct cast, so a host of any other implementation throws InvalidCastException.
      return (CorMixedModeHost)host;
    }

    /// <summary>
    /// The event arrives by value, so the handle rewrites change only this copy, which is then
    /// returned.
    /// </summary>
    public static unsafe DEBUG_EVENT PrepareEventForLldb(DEBUG_EVENT s, Process lldbProcess)
    {
      // Copies a handle from this process into the lldb process with the same access and no
      // inheritance. It returns the value that is valid inside lldb, or throws with the Win32 last
      // error if the copy fails.
      IntPtr DuplicateHandleForLLDBProcess(IntPtr handle)
      {
        var currentProcessHandle = Process.GetCurrentProcess().Handle;
        var lldbProcessHandle = lldbProcess.Handle;
        void* result;
        if (Kernel32Dll.DuplicateHandle(targetProcess: (void*)lldbProcessHandle, source: (void*)handle,
            sourceProcess: (void*)currentProcessHandle,
            target: &result, desiredAccess: 0, bInheritHandle: 0, options: Constants.DUPLICATE.DUPLICATE_SAME_ACCESS)
          .ToBool())
          return (IntPtr)result;
        var lastError = Marshal.GetLastWin32Error();
        throw new InvalidOperationException(
          $"Could not duplicate handle, exception code is {lastError}, handle value: {handle}");
      }

      // Only events that carry handles are rewritten: create-thread (one), create-process (three)
      // and load-dll (one). The other listed codes pass through unchanged, and any unlisted code
      // throws.
      switch ((Constants.DebugEventCode)s.dwDebugEventCode)
      {
        case Constants.DebugEventCode.CREATE_THREAD_DEBUG_EVENT:
          s.u.CreateThread.hThread = (void*)DuplicateHandleForLLDBProcess((IntPtr)s.u.CreateThread.hThread);
          break;
        case Constants.DebugEventCode.CREATE_PROCESS_DEBUG_EVENT:
          s.u.CreateProcessInfo.hFile = (void*)DuplicateHandleForLLDBProcess((IntPtr)s.u.CreateProcessInfo.hFile);
          s.u.CreateProcessInfo.hProcess =
            (void*)DuplicateHandleForLLDBProcess((IntPtr)s.u.CreateProcessInfo.hProcess);
          s.u.CreateProcessInfo.hThread =
            (void*)DuplicateHandleForLLDBProcess((IntPtr)s.u.CreateProcessInfo.hThread);
          break;
        case Constants.DebugEventCode.LOAD_DLL_DEBUG_EVENT:
          s.u.LoadDll.hFile = (void*)DuplicateHandleForLLDBProcess((IntPtr)s.u.LoadDll.hFile);
          break;
        case Constants.DebugEventCode.EXCEPTION_DEBUG_EVENT:
        case Constants.DebugEventCode.EXIT_THREAD_DEBUG_EVENT:
        case Constants.DebugEventCode.EXIT_PROCESS_DEBUG_EVENT:
        case Constants.DebugEventCode.UNLOAD_DLL_DEBUG_EVENT:
        case Constants.DebugEventCode.OUTPUT_DEBUG_STRING_EVENT:
        case Constants.DebugEventCode.RIP_EVENT:
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }

      return s;
    }

    public static void SendStopNativeEventToIdea(this CorDebuggerSession corDebuggerSession, uint threadId)
    {
      // A thread object is looked up only once the managed runtime is loaded; before that, the
      // event carries just the native thread id.
      var targetEventArgs = new Client.Events.TargetEventArgs(Client.TargetEventType.TargetSignaled)
      {
        BreakEvent = new NativeStopBreakEvent()
        {
          ThreadIdToStop = threadId
        },
        Thread = corDebuggerSession.IsManagedRuntimeLoaded
          ? corDebuggerSession.ThreadsManager.GetThreadById(threadId)
          : null,
        IsStopEvent = true
      };
      corDebuggerSession.OnTargetEvent(targetEventArgs);
    }


    /// <summary>
    /// Leaves the walk in place unless the session is stopped on an exception and the exception's
    /// first call-stack frame has a nonzero IP. In that case it advances the walk to that frame.
    /// </summary>
    public static void WalkToSkipTopInternalFrameOnException(
      CorDebuggerSession session, ICorDebugThread thread, ICorDebugStackWalk stackWalk)
    {
      if (session.IsStoppedOnException)
      {
        var corDebugValue = thread.GetCurrentException();
        if (corDebugValue != null)
        {
          var exceptionObjectValue = corDebugValue.GetCorDebugExceptionObjectValue();
          if (((HResults)exceptionObjectValue.EnumerateExceptionCallStack(out var corDebugExceptionObjectCallStackEnum)).SUCCEEDED())
          {
            var frames = new CorDebugExceptionObjectStackFrame[1];
            corDebugExceptionObjectCallStackEnum.Next(1U, frames, out var fetched).AssertSucceeded();
            if (fetched == 1U)
            {
              var exceptionIp = frames[0].ip;
              if (exceptionIp != 0UL)
              {
                // Decimal keeps the difference of two ulong addresses from wrapping. With an
                // exception IP of 0x1000, a frame at 0x100C (12 away) stops the loop, while one at
                // 0x1010 (16 away) steps on. The context is read again on each pass because the
                // walk has moved.
                while (Math.Abs((decimal)exceptionIp - session.CorContextProcessor
                         .GetThreadContext(stackWalk, ContextFlagsMask.CONTEXT_CONTROL).GetIp()) > 15M)
                {
                  // Running out of frames before a match means the throwing frame cannot be found.
                  if (!stackWalk.Next().SUCCEEDED())
                    throw new System.InvalidOperationException(
                      "Cannot walk to the frame where the exception was thrown");
                }
              }
            }
          }
        }
      }
    }

    public static unsafe void SkipBreakpointOnEvaluation(CorDebuggerSession session, DEBUG_EVENT debugEvent)
    {
      var exceptionInfo = debugEvent.u.Exception;
      var logger = session.Logger;
      logger.Trace("Native breakpoint exception within managed evaluation. ");
      var exceptionAddress = (ulong)exceptionInfo.ExceptionRecord.ExceptionAddress;
      // If the host reports that no breakpoint was disabled at this address, the thread and event
      // are left as they are.
      if (!session.MixedModeHost.AsCor().DisableNativeBreakpoint(exceptionAddress))
        return;
      // The context read, the context write and the clearing of the exception all happen inside
      // this cookie's scope.
      using (var synchronizeCorProcessCookie = new SynchronizeCorProcessCookie(session.CorProcess))
      {
        var context =
          session.CorContextProcessor
            .GetThreadContext(debugEvent.dwThreadId, session.CorProcess, ContextFlagsMask.CONTEXT_CONTROL).NotNull();
        // Sets the IP back to the breakpoint address so the thread resumes at that instruction.
        context.SetIp(exceptionAddress);
        session.CorContextProcessor.SetThreadContext(context, debugEvent.dwThreadId, session.CorProcess);
        session.Logger.Trace("Native breakpoint was successfully skipped.");
        // Clearing the thread's current exception lets it continue without the breakpoint
        // exception being raised again.
        session.CorProcess.ClearCurrentException((int)debugEvent.dwThreadId);
      }
    }
  }
}
