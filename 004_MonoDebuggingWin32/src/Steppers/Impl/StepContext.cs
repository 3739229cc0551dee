/*
 * Captures the thread state that stepping logic needs when a step starts: the active frame,
 * function, module, symbol method, metadata method info and current IL offset. Every value is read
 * once in the constructor and kept read-only afterwards.
 */
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Diagnostics;
using JetBrains.Interop.WinApi;
using JetBrains.Metadata.Reader.API;
using JetBrains.UI.Interop;
using JetBrains.Util;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.ManagedSymbols;
using Mono.Debugging.Win32.Steppers.Impl;
using HResultsEx = JetBrains.UI.Interop.HResultsEx;

namespace Mono.Debugging.Win32.Steppers.Impl
{
  public class StepContext
  {
    [NotNull] public readonly ICorDebugThread Thread;
    [NotNull] public readonly ICorDebugStepper Stepper;
    [NotNull] public readonly ICorDebugProcess Process;
 
    [CanBeNull] public readonly ICorDebugFrame Frame;
    [CanBeNull] public readonly ICorDebugFunction Function;
    
    [CanBeNull]
    public readonly IManagedSymbolMethod Method;

    [CanBeNull] public readonly ICorDebugModule Module;

    public readonly uint MethodToken;
    public readonly uint CurrentILOffset;

    [CanBeNull] public readonly MethodSpecification MethodInfo;

    internal unsafe StepContext(CorDebuggerSession session, [NotNull] ICorDebugThread thread,   [NotNull] ICorDebugStepper stepper)
    {
      Thread = thread;
      Stepper = stepper;
      Frame = thread.GetActiveFrame();

      Process = thread.GetProcess();
      // With no active frame, the null-conditional chain leaves Function, Module, MethodInfo and
      // Method null and MethodToken 0.
      Function = Frame?.GetFunction();
      Module = Function?.GetModule();
      
      MethodInfo = Function == null ? null : CorMetadataUtil.GetMethodInfo(Function, session);
      MethodToken = Function?.GetToken() ?? 0;
      Method = Module == null
        ? null
        : session.GetReaderForModule(Module, false, false)?.GetMethod(MethodToken);

      // The offset stays 0 when the frame is not an IL frame, for example a native frame. A GetIP
      // failure on an IL frame goes to AssertSucceeded.
      var offset = (uint)0;
      ICorDebugILFrame activeframeIl;
      if ((activeframeIl = Frame as ICorDebugILFrame) != null)
        HResultsEx.AssertSucceeded(activeframeIl.GetIP(&offset, null), "activeframeIl.GetIP (&offset, null)");

      CurrentILOffset = offset;
    }
  }
}
