/*
 * Captures where a CorDebug stepper stopped a thread and answers the stepping engine's questions
 * about that stop. The constructor asks the session for one snapshot of the thread's process,
 * frame, function, module, symbol method, metadata method, token, IL offset and sequence point
 * range, and keeps it in fields. Most predicates read that snapshot or the step reason. The call
 * stack queries walk frames live instead. CreateStepContext hands the same snapshot to a new step
 * context.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Reader.API;
using JetBrains.UI.Interop;
using JetBrains.Util;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Steppers;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.Threads;
using Mono.Debugging.Win32.Utils;
using Mono.Debugging.Utils;

#nullable enable
namespace Mono.Debugging.Win32.Steppers.Impl;

public class CorAfterStepState : AfterStepState<ICorThread, CorStepContext>
{
  [NotNull]
  private readonly CorDebuggerSession mySession;
  [NotNull]
  private readonly ICorThread myThread;
  
  [NotNull]
  public readonly ICorDebugStepper Stepper;
  public readonly CorDebugStepReason StepReason;
  
  [NotNull]
  public readonly ICorDebugProcess Process;
  
  /// <summary>
  /// Null when the stop has no frame; IsValid then falls back to the mixed-mode function-evaluation
  /// check.
  /// </summary>
  [CanBeNull]
  public readonly ICorFrame? Frame;
  
  [CanBeNull]
  public readonly ICorDebugFunction? Function;

  [CanBeNull]
  public readonly ICorDebugModule? Module;

  [CanBeNull]
  public readonly MethodSpecification? MethodInfo;

  [CanBeNull]
  public readonly Client.ManagedSymbols.IManagedSymbolMethod? Method;
  
  public readonly uint MethodToken;
  public readonly uint CurrentIlOffset;

  /// <summary>
  /// Unlike the other captured values this field is not readonly; GetSequencePointState returns
  /// null while it holds no range.
  /// </summary>
  public SequencePointRange? SequencePointRange;
  
  /// <summary>
  /// Reached through CreateState; the base receives the session's thread object for the raw
  /// ICorThread, and the tuple from GetStepProperties is unpacked into the fields one by one.
  /// </summary>
  internal CorAfterStepState([NotNull] CorDebuggerSession session,
    [NotNull] ICorThread thread,
    [NotNull] ICorDebugStepper stepper,
    CorDebugStepReason stepReason)
    : base(session.ThreadsManager.GetThread(thread), session)
  {
    StepReason = stepReason;
    mySession = session;
    myThread = thread;
    Stepper = stepper;
    (ICorDebugProcess process, ICorFrame? frame, ICorDebugFunction? function, ICorDebugModule? module, Client.ManagedSymbols.IManagedSymbolMethod? method, MethodSpecification? methodInfo, uint methodToken, uint currentIlOffset, SequencePointRange? sequencePointRange) = mySession.GetStepProperties(thread);
    Process = process;
    Frame = frame;
    Function = function;
    Module = module;
    Method = method;
    MethodInfo = methodInfo;
    MethodToken = methodToken;
    CurrentIlOffset = currentIlOffset;
    SequencePointRange = sequencePointRange;
  }
  
  public static CorAfterStepState CreateState([NotNull] CorDebuggerSession session, [NotNull] ICorThread thread, [NotNull] ICorDebugStepper stepper, CorDebugStepReason stepReason)
  {
    return new CorAfterStepState(session, thread, stepper, stepReason);
  }

  public override bool HasQueuedCallbacks(ICorThread thread)
  {
    return Process.HasQueuedCallbacks(thread.CorDebugThread);
  }
  
  /// <summary>
  /// A stop with a captured frame is valid. Without one, only a mixed-mode session whose active
  /// chain on the thread is a function evaluation chain counts as valid, and every other case
  /// returns false.
  /// </summary>
  public override bool IsValid()
  {
    if (Frame != null)
      return true;
    
    if (mySession.IsMixedMode)
    {
      Thread.Thread.CorDebugThread.GetActiveChain(out ICorDebugChain corDebugChain).AssertSucceeded();
      corDebugChain.GetReason(out CorDebugChainReason chainReason).AssertSucceeded();
      return chainReason == CorDebugChainReason.CHAIN_FUNC_EVAL;
    }

    return false;
  }

  public override bool ContinueOnStepIn()
  {
    // True only when the metadata method carries DebuggerStepperBoundaryAttribute; if MethodInfo
    // or its Method is null, the lifted comparison with true gives false.
    return MethodInfo?.Method?.HasAttributeOfTypes(typeof(DebuggerStepperBoundaryAttribute)) == true;
  }

  public override bool IsUserCode()
  {
    // Classifies the captured frame through the exception processor's external-code provider; any
    // classification other than UserCode returns false.
    return mySession.CorExceptionEventsProcessor.ExternalCodeInfoProvider.GetFrameInfo(Frame) ==
           ExternalCodeInfo.UserCode;
  }
  
  public override bool IsDebuggerStepThrough()
  {
    return MethodInfo != null && MethodInfo.ShouldStepThrough();
  }
  
  public override bool IsDebuggerHidden()
  {
    return MethodInfo != null && MethodInfo.IsDebuggerHidden();
  }

  public override long GetThreadId()
  {
    return Thread.Id;
  }

  /// <summary>
  /// Yields lazily, so frames are read only as the caller enumerates. Each frame becomes a record
  /// of function token, IP and method name, and frames that can't be described are dropped without
  /// ending the walk.
  /// </summary>
  public override IEnumerable<CallStackElementShortInfo> EnumerateCallStackElements()
  {
    // The stepped thread is walked.
    foreach (ICorDebugFrame frame in Thread.CallStack.Frames.Select(f => ((Backend.CallStacks.IStackFrame<ICorFrame>)f).Frame.CorDebugFrame))
    {
      if (TryGetFunction(frame, out CallStackElementShortInfo callStackElementShortInfo))
        yield return callStackElementShortInfo;
    }

    // Returns false with a default record when the frame is not an IL frame, has no function, or
    // its module has no metadata internals, and also when any step throws, after logging the
    // exception.
    bool TryGetFunction(ICorDebugFrame frame, out CallStackElementShortInfo callStackElementShortInfo)
    {
      try
      {
        var iFrameProvider = frame.QI<ICorDebugILFrame>();
        if (iFrameProvider == null)
        {
          callStackElementShortInfo = default;
          return false;
        }

        var func = frame.GetFunctionSafe();
        if (func == null)
        {
          callStackElementShortInfo = default;
          return false;
        }

        (uint ip, ILFrameIPMappingResult _) = iFrameProvider.GetIPAndMappingResult();
        uint functionToken = func.GetToken();
        var @internal = mySession.AppDomainsManager.GetOrCreateModuleInfo(func.GetModule()).Metadata?.MetadataAssembly
          ?.Internals;
        if (@internal is null)
        {
          callStackElementShortInfo = default;
          return false;
        }
        
        MethodSpecification? spec = @internal.GetMethodFromToken(new MetadataToken(functionToken));

        // A token that does not resolve still yields a record, just with a null method name.
        callStackElementShortInfo = new CallStackElementShortInfo(functionToken, ip, spec?.Method?.Name);

        return true;
      }
      catch (Exception e)
      {
        Logger.Error(e, "Failed to process stack frame");
        callStackElementShortInfo = default;
        return false;
      }
    }
  }

  public override bool IsStepOut()
  {
    return StepReason == CorDebugStepReason.STEP_RETURN;
  }
  
  public override bool IsStepIn()
  {
    return StepReason == CorDebugStepReason.STEP_CALL;
  }
  
  public override CorStepContext CreateStepContext()
  {
    return new CorStepContext(mySession, Thread.Thread, Stepper, Process, Frame, Function, Module, Method, MethodToken, CurrentIlOffset, SequencePointRange);
  }

  public override string ToString()
  {
    return $"Thread Id: {Thread.Id}, Reason: {StepReason}, Method Specification: {MethodInfo}, Current IL Offset: {CurrentIlOffset}, Method: {{{Method}}}";
  }

  public override string GetMethodPositionPresentation()
  {
    IMetadataMethod? method = MethodInfo?.Method;
    // For example, a method at IL offset 12 renders as the method's string form followed by ",
    // 12"; without metadata the result is "<unknown>".
    return method is not null ? $"{method}, {CurrentIlOffset.ToString()}" : "<unknown>";
  }
  public override SequencePointState? GetSequencePointState()
  {
    if (SequencePointRange is not { } sequencePointRange)
      return null;

    // Pairs the range with the method token and the frame count read at this call.
    return new SequencePointState(MethodToken, sequencePointRange, CallStackFrameCount);
  }

  /// <summary>
  /// Counts frames of the session's active thread, read on each access rather than captured at
  /// construction.
  /// </summary>
  public override int CallStackFrameCount => mySession.ActiveThread.CallStack.FrameCount;
}
