/*
 * Connects a CLR debugging session to a separate native debugger process named LLDB, so that
 * managed and native code can be debugged together. SetLLDBProcessId must run before
 * SetUpMixedMode, which asserts the process is known. Setup builds a shared memory mapper, a
 * threads tracker, an event-processing thread and a set of helper commands, then returns the
 * handler for unmanaged callbacks. Stop events are saved per thread and replayed later through
 * SendLastStopEvent. Continuing is a handshake between SaveSessionContinued, SaveOperationsAborted
 * and SendSessionContinue, which ends by firing SignalContinueToIdea.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.Diagnostics;
using JetBrains.Interop.Windows.Declarations.Constants;
using JetBrains.Interop.WinApi;
using JetBrains.UI.Interop;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Events;
using Mono.Debugging.Client.MixedMode;
using Mono.Debugging.Threading;
using Mono.Debugging.Win32.MixedMode.LLDBCommands;
using Mono.Debugging.Win32.Steppers.Impl;
using Mono.Debugging.Win32.Threads;
using CorThread = Mono.Debugging.Win32.Threads.CorThread;

namespace Mono.Debugging.Win32.MixedMode
{
  public class CorMixedModeHost : IMixedModeHost
  {
    private CorDebuggerSession mySession;
    private ILogger myLogger;

    private MixedModeEventsProcessingThread myMixedModeEventsProcessingThread;
    /// <summary>
    /// Holds at most one stepper per thread id. BeforeNativeStep adds it, and AfterNativeStep
    /// deactivates and removes it.
    /// </summary>
    private readonly Dictionary<ulong, ICorDebugStepper> myMixedSteppers = new Dictionary<ulong, ICorDebugStepper>();

    [CanBeNull]
    public System.Diagnostics.Process LLDBProcess { get; private set; }
    /// <summary>
    /// Used once by the next ExceptionThrown stop event sent to LLDB, then cleared back to null.
    /// </summary>
    public DebugExceptionCode? FirstChanceExceptionCode;

    private DebugActiveProcessLLDBCommand myDebugActiveProcessCommand;
    private SetBreakpointLLDBHelperCommand mySetBreakpointLldbHelperCommand;
    private MixedModeThreadsTracker myMixedModeThreadsTracker;
    private NativeThreadsStateHolder myNativeThreadsStateHolder;
    /// <summary>
    /// Holds the deferred send for each thread's latest stop event. A later stop on the same thread
    /// replaces the earlier one before it is sent.
    /// </summary>
    private readonly Dictionary<long, Action> myLastStopNativeEvents = new Dictionary<long, Action>();
    /// <summary>
    /// Set once a session continue has been reported and not yet used by SendSessionContinue or
    /// dropped by ContinueScheduled.
    /// </summary>
    private readonly ViewableProperty<bool> myIsSessionContinued = new ViewableProperty<bool>(false);
    /// <summary>
    /// Set by SaveOperationsAborted and reset after each continue signal is fired.
    /// </summary>
    private bool myOperationsAborted;
    /// <summary>
    /// HandleTargetEvent waits on this, for up to five seconds, before stop events are passed to
    /// LLDB.
    /// </summary>
    public readonly ManualResetEventSlim IdeaAwareOfDotnetDebuggerReady = new ManualResetEventSlim(false);
    private bool myIsActiveNativeEvaluation;

    public CorMixedModeHost(CorDebuggerSession session, ILogger logger)
    {
      mySession = session;
      myLogger = logger;
    }

    public bool IsActiveNativeEvaluation
    {
      get => myIsActiveNativeEvaluation;
      set => myIsActiveNativeEvaluation = value;
    }

    public UnManagedCallbackHandler SetUpMixedMode()
    {
      // LLDBProcess comes only from SetLLDBProcessId, so that call has to come first.
      Assertion.NotNull(LLDBProcess, "LLDBProcess is null");

      // The same mapper goes to the event thread and the command processor, so both work with the
      // same LLDB process id.
      var memoryMapper = new MemoryMapperManager(LLDBProcess.Id);
      myMixedModeThreadsTracker = new MixedModeThreadsTracker(mySession, mySession.Logger.GetSublogger(typeof(MixedModeThreadsTracker).FullName));

      mySetBreakpointLldbHelperCommand = new SetBreakpointLLDBHelperCommand(mySession, myLogger);

      myMixedModeEventsProcessingThread = new MixedModeEventsProcessingThread(mySession, memoryMapper, myMixedModeThreadsTracker);

      myDebugActiveProcessCommand = new DebugActiveProcessLLDBCommand(mySession);
      myNativeThreadsStateHolder = new NativeThreadsStateHolder(myMixedModeThreadsTracker);

      // One instance is shared by the continue command and the command list, so both use the same
      // native thread state holder.
      var setThreadStateLldbCommand = new SetThreadStateLLDBCommand(mySession, myLogger, myNativeThreadsStateHolder);

      var lldbHelperCommands = new ILLDBHelperCommand[]
      {
        myDebugActiveProcessCommand,
        new ContinueDebugEventLLDBCommand(mySession, myMixedModeEventsProcessingThread, setThreadStateLldbCommand),
        new DetachLLDBCommand(myMixedModeEventsProcessingThread),
        new GetThreadNativeContext(mySession, myLogger),
        new PauseLLDBCommand(mySession, myMixedModeEventsProcessingThread, myMixedModeThreadsTracker),
        setThreadStateLldbCommand,
        mySetBreakpointLldbHelperCommand,
        new SetThreadContextCommand(mySession),
        new HelpNativeStackWalk(mySession)
      };

      // The processor gets the full command list and the shared mapper. No reference to it is kept
      // here.
      _ = new LLDBCommandsProcessor(mySession, lldbHelperCommands, myLogger.GetSublogger("LLDBCommandsProcessor"), memoryMapper);

      // The hook is installed during setup, so any evaluation that ends later gets its disabled
      // native breakpoints restored.
      EnsureNativeDisabledBreakpointsWillBeRestoredAfterEvaluations();

      if (mySession is DesktopClrDebuggerSession)
        mySession.OnDebuggerOutput(false, "Mixed debugging is enabled");

      return new UnManagedCallbackHandler(myMixedModeEventsProcessingThread, myLogger.GetSublogger("UnManagedCallbackHandler"));
    }

    /// <summary>
    /// The id is cast to int for Process.GetProcessById, which throws if no process with that id is
    /// running.
    /// </summary>
    public void SetLLDBProcessId(long processId) => LLDBProcess = System.Diagnostics.Process.GetProcessById((int)processId);

    public void WaitForLLDBAttachedToProcess()
    {
      // Polls through the session task queue until the debug-active-process command has received
      // its request. After 15 seconds it gives up and throws.
      using (myLogger.PerformanceCookie("Waiting for LLDB"))
        if (!mySession.QueuedTasks.WaitFor(() => myDebugActiveProcessCommand.RequestReceived(), TimeSpan.FromSeconds(15), QueuedDebuggerTaskType.GeneralEvaluation))
          throw new InvalidOperationException("Waiting for LLDB to attach to process timed out");
    }

    public void BeforeNativeStep(ulong threadId)
    {
      // A stepper still held for this thread means AfterNativeStep was not called for the previous
      // native step.
      if (myMixedSteppers.TryGetValue(threadId, out _))
        throw new InvalidOperationException($"Mixed stepper is yet active for thread {threadId}");
      // Threads that do not exist or are not managed get no stepper. AfterNativeStep then finds
      // nothing and returns.
      if (!mySession.CorProcess.TryGetThreadIfExistsAndManaged((int)threadId, out var corThread))
        return;
      corThread.CreateStepper(out var stepper).AssertSucceeded();
      myMixedSteppers[threadId] = stepper;
      // STOP_UNMANAGED lets the step stop in unmanaged code. The intercept mask enables
      // interception of exception filters.
      stepper.SetUnmappedStopMask(CorDebugUnmappedStop.STOP_UNMANAGED).AssertSucceeded();
      stepper.SetInterceptMask(CorDebugIntercept.INTERCEPT_EXCEPTION_FILTER);
      // The step-into is set up and issued inside the continue interceptor cookie's scope, and the
      // cookie is disposed right after.
      using (var cookie = mySession.CreateContinueInterceptorCookie())
      {
        var context = CorStepContext.CreateStepContext(mySession, CorThread.Create(corThread), stepper);
        mySession.Stepper.InitSteppingState(context, false);
        mySession.Stepper.StepInto(context);
      }

      myLogger.Info("BeforeNativeStep completed");
    }

    public void AfterNativeStep(uint threadId)
    {
      // Nothing to do when BeforeNativeStep skipped this thread or the stepper was already
      // removed.
      if (!myMixedSteppers.TryGetValue(threadId, out var stepper))
        return;
      stepper.Deactivate().AssertSucceeded();
      // Removing the entry lets the next BeforeNativeStep on this thread create a new stepper.
      myMixedSteppers.Remove(threadId);
    }

    [CanBeNull]
    public long? GetHighestUnmanagedFrameInstructionPointer(long threadId)
    {
      if (!mySession.CorProcess.TryGetThreadIfExistsAndManaged((int)threadId, out var corThread))
        return null;
      corThread.GetActiveChain(out var thisChain).AssertSucceeded();
      thisChain.GetReason(out var reason).AssertSucceeded();
      if (reason != CorDebugChainReason.CHAIN_ENTER_MANAGED)
        return null;
      thisChain.GetCaller(out var caller).AssertSucceeded();
      caller.GetReason(out var callerReason).AssertSucceeded();
      if (callerReason != CorDebugChainReason.CHAIN_ENTER_UNMANAGED)
        return null;
      // Only the control registers are requested, because only the instruction pointer is read.
      var context = mySession.CorContextProcessor.GetThreadContext(caller, ThreadContexts.ContextFlagsMask.CONTEXT_CONTROL);
      return (long)context.GetIp();
    }

    public bool IsTransitionStubWhenNativeSteppingOnThread(long threadId)
    {
      // A stack walk needs a stopped process, so calling this while running is rejected.
      if (mySession.CorProcess.IsRunning())
        throw new InvalidOperationException("Can't be called when session is running");
      if (!mySession.CorProcess.TryGetThreadIfExistsAndManaged((int)threadId, out var corThread))
        return false;
      corThread.QIStrong<ICorDebugThread3>().CreateStackWalk(out var stackWalk).AssertSucceeded();
      // The IP comes from the new stack walk's starting context, meaning the thread's current top
      // frame.
      ulong ip = mySession.CorContextProcessor.GetThreadContext(stackWalk, ThreadContexts.ContextFlagsMask.CONTEXT_CONTROL).GetIp();
      return AddressIsTransitionStub(ip);
    }

    public bool AddressIsTransitionStub(ulong instructionPointer)
    {
      // The CLR reports the result as an int flag, which ToBool turns into the returned bool.
      mySession.CorProcess.IsTransitionStub(instructionPointer, out int isStub).AssertSucceeded();
      myLogger.Trace($"{instructionPointer:x8} is a transition stub : {isStub.ToBool()}");
      return isStub.ToBool();
    }

    public bool HandleTargetEvent(Action<TargetEventArgs> sendEvent, TargetEventArgs args, bool? sendToLLDB = null)
    {
      // Returning false tells the caller that events other than stops were not handled here.
      if (!args.IsStopEvent) return false;

      // If the caller gives no value, only stops that did not come from a native stop break event
      // are forwarded to LLDB.
      sendToLLDB ??= args.BreakEvent is not NativeStopBreakEvent;
      if (sendToLLDB.Value)
        if (!IdeaAwareOfDotnetDebuggerReady.IsSet)
        {
          myLogger.Trace("Idea hasn't yet notified us that it is aware that dotnet debugger is ready");
          // On timeout this only logs an error and goes on, so the stop is still forwarded.
          if (!IdeaAwareOfDotnetDebuggerReady.Wait(TimeSpan.FromSeconds(5)))
            myLogger.Error("Idea didn't signal back that it is aware that we are ready");
        }

      if (args.BreakEvent is ForceStopBreakEvent forceStopBreakEvent)
      {
        myLogger.Warn(forceStopBreakEvent.Exception, "Force stop request, handling is not supported, just exiting and indicating as handled");
        // A force stop is reported as handled without saving or forwarding anything.
        return true;
      }

      if (args.Thread == null)
        mySession.ThreadsManager.ResetActiveThread();
      // Without a thread object the id comes from the break event. An id of 0 is logged as an
      // exception, but the event is still saved under key 0.
      var threadId = args.Thread?.Id ?? args.BreakEvent.ThreadIdToStop;
      if (threadId == 0)
        myLogger.LogException(new ArgumentException("thread is 0"));
      myLogger.Trace($"Saved stop event for {threadId} thread");
      // The event is not sent now. It is saved as a closure and sent by SendLastStopEvent, which
      // overwrites any earlier entry for this thread.
      myLastStopNativeEvents[threadId] = () => sendEvent(args);

      if (!sendToLLDB.Value) return true;

      DEBUG_EVENT debugEvent;
      // This path asserts that the event has a thread, even if its id came from the break event
      // above.
      var corDebugThread = ((IThread<ICorThread>)Assertion.NotNull(args.Thread, "args.Thread")).Thread.CorDebugThread;
      if (args.Type == TargetEventType.ExceptionThrown && FirstChanceExceptionCode != null)
      {
        // A stored first-chance code turns this exception stop into that native exception event.
        // Clearing it means later stops use the breakpoint code again.
        debugEvent = CorMixedModeUtils.GetExceptionDebugEventFromThread(mySession, corDebugThread, FirstChanceExceptionCode.Value, true);
        FirstChanceExceptionCode = null;
      }
      else
        debugEvent = CorMixedModeUtils.GetExceptionDebugEventFromThread(mySession, corDebugThread, DebugExceptionCode.EXCEPTION_BREAKPOINT, true);


      myMixedModeEventsProcessingThread.AddSendStopEventToLLDB(debugEvent, false);
      return true;
    }

    public void SuspendUserNativeThreadsForManagedEvaluation() => myNativeThreadsStateHolder.SuspendAllUserNativeThreadsForEvaluation();

    public void ResumeSuspendedNativeThreadsForManagedEvaluation() => myNativeThreadsStateHolder.ResumeSuspendedNativeThreadsForEvaluation();

    public bool DisableNativeBreakpoint(ulong address)
    {
      // Peek must find an evaluation in progress. Disabling at any other time fails the assertion.
      var evaluationInfo = mySession.EvaluationInfos.Peek().AssertNotNull("Disabling during evaluation is only supported");
      //too early to send managed breaks notification to lldb, it should already be in initial status for evaluation, we just need
      //to disable this current breakpoint. If wasn't set, do not try to restore it later
      if (!mySetBreakpointLldbHelperCommand.Execute(new DotnetDebuggerRequest.SetBreakpoint { Address = address, Set = false })) return false;
      // The address is recorded only after a successful disable, so only breakpoints that were
      // really disabled are turned back on later.
      evaluationInfo.DisabledNativeBreakpoints.Add(address);
      return true;
    }

    private void EnsureNativeDisabledBreakpointsWillBeRestoredAfterEvaluations()
    {
      // Runs on each change to the evaluation stack. Only removals, which are finished
      // evaluations, are acted on.
      mySession.EvaluationInfos.Advise(mySession.Lifetime, ev =>
      {
        mySession.QueuedTasks.AssertMainThread();
        if (ev.Kind != AddUpdateRemove.Remove) return;

        var disabledNativeBreakpoints = ev.OldValue.AssertNotNull("ev.OldValue").DisabledNativeBreakpoints;
        // Take drains the collection one address at a time and re-enables each one. Results are
        // ignored, and the loop ends when the collection is empty.
        while (!disabledNativeBreakpoints.IsEmpty())
        {
          var address = disabledNativeBreakpoints.Take();
          mySetBreakpointLldbHelperCommand.Execute(new DotnetDebuggerRequest.SetBreakpoint { Address = address, Set = true });
        }
      });
    }

    public void SendLastStopEvent(long threadId)
    {
      mySession.QueuedTasks.AssertMainThread();
      myLogger.Trace($"SendLastStopEvent from {threadId} thread");
      // The dictionary indexer throws if no stop event was saved for this thread. The entry is
      // removed only after the saved send returns.
      myLastStopNativeEvents[threadId]();
      myLastStopNativeEvents.Remove(threadId);
    }

    public void SaveSessionContinued()
    {
      mySession.QueuedTasks.AssertMainThread();
      // A second report before the first is used only logs, so the flag stays true.
      if (myIsSessionContinued.Value)
      {
        myLogger.Trace("Continue was already reported but not yet requested by Idea");
        return;
      }

      myLogger.Trace("Saved the session continued event");
      myIsSessionContinued.Value = true;
    }

    public void SaveOperationsAborted()
    {
      mySession.QueuedTasks.AssertMainThread();
      if (myOperationsAborted)
        myLogger.Error("Operations aborted already");
      myLogger.Trace("Paused context has been terminated, ongoing operations have been aborted");
      myOperationsAborted = true;
    }

    /// <summary>
    /// The fired value is true when no abort was recorded before the continue, and false when
    /// operations were aborted.
    /// </summary>
    public readonly ISignal<bool> SignalContinueToIdea = new Signal<bool>();

    public void SendSessionContinue()
    {
      mySession.QueuedTasks.AssertMainThread();
      myLogger.Trace("Sending the session continue event");
      if (!myOperationsAborted)
        myLogger.Error("Idea hasn't aborted Debugger.Worker operations and hasn't reset the paused context. It may result in Debugger.Worker proceeding on calculations when process is continued that may cause incorrect process state");

      // If a continue is already saved, the signal fires at once. Otherwise the handler below
      // waits for it.
      if (myIsSessionContinued.Value)
      {
        myIsSessionContinued.Value = false;
        SignalContinueToIdea.Fire(!myOperationsAborted);
        myOperationsAborted = false;
      }
      else
      {
        myLogger.Trace("Waiting for session continue event");
        // For example, if SendSessionContinue runs first, the flag is false and this subscribes.
        // When SaveSessionContinued later sets the flag to true, the handler fires once, resets
        // the flag and clears the abort state.
        myIsSessionContinued.Change.AdviseOnce(mySession.Lifetime, newVal =>
        {
          myLogger.Trace("Received session continue");
          myIsSessionContinued.Value = false;
          SignalContinueToIdea.Fire(!myOperationsAborted);
          myOperationsAborted = false;
        });
      }
    }

    public void ContinueScheduled()
    {
      mySession.QueuedTasks.AssertMainThread();
      // Drops a saved continue that was never used, so the next SendSessionContinue waits for a
      // new report.
      if (!myIsSessionContinued.Value) return;
      myLogger.Info("Reset continue that IDEA hasn't requested");
      myIsSessionContinued.Value = false;
    }

    /// <summary>
    /// Releases any wait in HandleTargetEvent, and lets all later stops pass without waiting.
    /// </summary>
    public void SetIdeaAwareOfDotnetDebuggerReady() => IdeaAwareOfDotnetDebuggerReady.Set();
  }

  /// <summary>
  /// Session component for the CLR debugger type. Each call to GetHostForDebuggeeRuntime creates a
  /// new host for the same session and logger.
  /// </summary>
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorMixedModeHostProvider : MixedModeHostProvider
  {
    private CorDebuggerSession mySession;
    private ILogger myLogger;

    public CorMixedModeHostProvider(IMixedModeDebuggerWorkerOptions options, CorDebuggerSession session, ILogger logger) :
        base(options)
    {
      mySession = session;
      myLogger = logger;
    }


    protected override IMixedModeHost GetHostForDebuggeeRuntime() => new CorMixedModeHost(mySession, myLogger);
  }
}
