using System;
using System.Collections.Generic;
using Debugger.Common.PathResolution;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.Lifetimes;
using JetBrains.UI.Interop;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Events;
using Mono.Debugging.Client.MixedMode;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.Evaluation;
using Mono.Debugging.Threading;
using Mono.Debugging.Tools;
using Mono.Debugging.Win32.Evaluation;
using Mono.Debugging.Win32.MixedMode;
using Mono.Debugging.Win32.ThreadContexts;
using Mono.Debugging.ModuleSymbols;
using Mono.Debugging.Win32.Threads;
using Debugger.Common;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Client.ManagedSymbols;
using Mono.Debugging.Client.Steppers;
using Mono.Debugging.Utils;
using Mono.Debugging.Win32.CorAppDomainsInfo;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.RuntimeEventProcessing;
using Mono.Debugging.Win32.Steppers.Impl;
using Mono.Debugging.Win32.Utils;

namespace Mono.Debugging.Win32
{
  /// <summary>
  /// Debugs a process through the CLR's debugging API. The host hands in the process; Run lets it
  /// go, and the session reads its threads and stops and continues it. When the host's options ask
  /// for mixed mode, LLDB debugs the native side beside it, through the mixed-mode host.
  /// </summary>
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorDebuggerSession : IDebuggerSessionInternal, ICorDebugManagedCallback
  {
    private readonly object myLock = new object();
    private readonly LifetimeDefinition myLifetimeDefinition = new LifetimeDefinition();
    private int myContinueInterceptors;

    public CorDebuggerSession([NotNull] ILogger logger, [NotNull] ICorDebugProcess corProcess, [NotNull] CorThreadsManager threadsManager)
    {
      Logger = logger;
      CorProcess = corProcess;
      ThreadsManager = threadsManager;
      QueuedTasks = new QueuedTasks(logger, "Debugger main thread");
      CorContextProcessor = new CorContextProcessor(!corProcess.IsWow64Process());
    }

    public event EventHandler<TargetEventArgs> TargetEvent;

    [NotNull]
    public ILogger Logger { get; }

    [NotNull]
    public ICorDebugProcess CorProcess { get; }

    [NotNull]
    public CorThreadsManager ThreadsManager { get; }

    /// <summary>
    /// Ends when the session exits.
    /// </summary>
    [NotNull]
    public Lifetime Lifetime => myLifetimeDefinition.Lifetime;

    [NotNull]
    public QueuedTasks QueuedTasks { get; }

    [NotNull]
    public CorContextProcessor CorContextProcessor { get; }

    /// <summary>
    /// The evaluations in progress, the innermost on top.
    /// </summary>
    [NotNull]
    public ViewableStack<EvaluationInfo> EvaluationInfos { get; } = new ViewableStack<EvaluationInfo>();

    /// <summary>
    /// Set by Run when the host's options ask for mixed mode.
    /// </summary>
    [CanBeNull]
    public IMixedModeHost MixedModeHost { get; private set; }

    [Injected]
    public CorMixedModeHostProvider MixedModeHostProvider { get; protected internal set; }

    public IDebuggerSessionOptions Options { get; private set; }

    public IEvaluationOptions EvaluationOptions => Options?.EvaluationOptions;

    public OutputWriterDelegate OutputWriter { get; set; }

    public bool IsRunning { get; private set; }

    public bool HasExited { get; private set; }

    /// <summary>
    /// The host hands in a process whose runtime Run lets go.
    /// </summary>
    public bool IsManagedRuntimeLoaded { get; private set; }

    /// <summary>
    /// The last stop was on an exception; cleared when the process goes on.
    /// </summary>
    public bool IsStoppedOnException { get; private set; }

    public bool IsEvaluating => EvaluationInfos.Count > 0;

    public IThread ActiveThread => ThreadsManager.ActiveThread;

    IExpressionEvaluators IDebuggerSessionInternal.Evaluators => throw new NotSupportedException();

    [Injected]
    public IPathResolutionManager PathResolutionManager { get; private set; }

    /// <summary>
    /// The symbols of the session's modules, made from the module's file and the IDE's debug data.
    /// </summary>
    [Injected]
    public SessionModuleSymbols ModuleSymbols { get; private set; }

    public event EventHandler<NotificationEventArgs> TargetNotificationSent;

    public void RaiseTargetNotificationSent(string message, NotificationType type, NotificationSubject subject)
    {
      TargetNotificationSent?.Invoke(this, new NotificationEventArgs(message, type, subject, false));
    }

    public IReadOnlyList<IThread> GetThreads()
    {
      CorProcess.EnumerateThreads(out var threads).AssertSucceeded();
      return ThreadsManager.Update(threads);
    }

    /// <summary>
    /// Lets the process run and reports TargetReady. In mixed mode the runtime's native events go
    /// to the mixed-mode host first, and Run waits until LLDB has attached.
    /// </summary>
    public void Run(DebuggerStartInfo startInfo, IDebuggerSessionOptions options)
    {
      Options = options;
      IsManagedRuntimeLoaded = true;
      CorProcess.SetManagedHandler(this).AssertSucceeded();
      MixedModeHost = MixedModeHostProvider.GetHost();
      if (MixedModeHost != null)
      {
        CorProcess.SetUnmanagedHandler(MixedModeHost.AsCor().SetUpMixedMode()).AssertSucceeded();
        MixedModeHost.WaitForLLDBAttachedToProcess();
      }
      OnTargetEvent(new TargetEventArgs(TargetEventType.TargetReady));
      Continue();
    }

    /// <summary>
    /// Stops the process and reports TargetInterrupted on the active thread, which is the first
    /// thread when none was active.
    /// </summary>
    public void Stop()
    {
      lock (myLock)
      {
        if (!IsRunning)
          return;
        CorProcess.Stop(0).AssertSucceeded();
        IsRunning = false;
      }
      var threads = GetThreads();
      if (ThreadsManager.ActiveThread == null && threads.Count > 0)
        ThreadsManager.SetActiveThread((CorDebuggerThread)threads[0]);
      OnTargetEvent(new TargetEventArgs(TargetEventType.TargetInterrupted) { Thread = ActiveThread, IsStopEvent = true });
    }

    /// <summary>
    /// Does nothing while a continue interceptor cookie is alive.
    /// </summary>
    public void Continue()
    {
      if (myContinueInterceptors > 0)
      {
        Logger.Trace("Continue is intercepted");
        return;
      }
      ContinueProcess(false);
    }

    /// <summary>
    /// LLDB is done with the native event the process stopped on, which the session may not know
    /// of: the process goes on, and the host learns that the session continued.
    /// </summary>
    public void ContinueFromLLDB()
    {
      QueuedTasks.AssertMainThread();
      ContinueProcess(true);
      MixedModeHost.AsCor().SaveSessionContinued();
    }

    private void ContinueProcess(bool evenIfRunning)
    {
      lock (myLock)
      {
        if (IsRunning && !evenIfRunning || HasExited)
          return;
        CorProcess.Continue(0).AssertSucceeded();
        IsRunning = true;
        IsStoppedOnException = false;
      }
    }

    /// <summary>
    /// Continue does nothing until the cookie is disposed.
    /// </summary>
    [NotNull]
    public IDisposable CreateContinueInterceptorCookie()
    {
      myContinueInterceptors++;
      return Disposable.CreateAction(() => myContinueInterceptors--);
    }

    /// <summary>
    /// Terminates the process, ends the session's lifetime and main thread, and reports TargetExited.
    /// </summary>
    public void Exit()
    {
      lock (myLock)
      {
        if (HasExited)
          return;
        CorProcess.Terminate(0).AssertSucceeded();
        IsRunning = false;
        HasExited = true;
      }
      myLifetimeDefinition.Terminate();
      QueuedTasks.Dispose();
      OnTargetEvent(new TargetEventArgs(TargetEventType.TargetExited));
    }

    /// <summary>
    /// Starts an evaluation, on the main thread; in mixed mode the program's own native threads are
    /// suspended for it until LLDB continues the process.
    /// </summary>
    public void StartEvaluation([NotNull] string description)
    {
      QueuedTasks.AssertMainThread();
      EvaluationInfos.Push(new EvaluationInfo(description));
      MixedModeHost?.SuspendUserNativeThreadsForManagedEvaluation();
    }

    public void OnEndEvaluation()
    {
      QueuedTasks.AssertMainThread();
      EvaluationInfos.Pop();
    }

    /// <summary>
    /// Ends the evaluations in progress.
    /// </summary>
    public void CancelOnGoingOperations(CancellationPolicy policy)
    {
      Logger.Trace($"Cancelling operations: {policy}");
      while (EvaluationInfos.Count > 0)
        EvaluationInfos.Pop();
    }

    public void OnDebuggerOutput(bool isStderr, string text)
    {
      OutputWriter?.Invoke(isStderr, text + Environment.NewLine);
    }

    [Injected]
    public CorAppDomainsManager AppDomainsManager { get; private set; }

    [Injected]
    public CorExceptionEventsProcessor CorExceptionEventsProcessor { get; private set; }

    [Injected]
    public CorStepper Stepper { get; private set; }

    [Injected]
    public ISmartStepIntoProvider SmartStepIntoProvider { get; private set; }

    public bool IsMixedMode => MixedModeHost != null;

    /// <summary>
    /// Steps the active thread into calls.
    /// </summary>
    public void StepLine() => Stepper.StepInto(CreateStepContext(true));

    public void NextLine() => Stepper.StepOver(CreateStepContext(false));

    public void StepOut() => Stepper.StepOut(CreateStepContext(false));

    /// <summary>
    /// Steps into the call the info's target index names.
    /// </summary>
    public void SmartStepLine([NotNull] SmartStepIntoInfo info) => Stepper.SmartStepInto(info);

    /// <summary>
    /// The calls of the active thread's statement; null when they can't be listed.
    /// </summary>
    [CanBeNull]
    public SmartStepIntoInfo GetSmartStepIntoInfo() => SmartStepIntoProvider.GetSmartStepIntoInfo(ActiveThread.Id);

    /// <summary>
    /// The handlers compare where each step ends with the stepping state recorded here.
    /// </summary>
    private CorStepContext CreateStepContext(bool isInto)
    {
      var thread = ThreadsManager.ActiveThread.Thread;
      thread.CorDebugThread.CreateStepper(out var stepper).AssertSucceeded();
      var context = CorStepContext.CreateStepContext(this, thread, stepper);
      Stepper.InitSteppingState(context, isInto);
      return context;
    }

    /// <summary>
    /// Where the thread is stopped: its process, active frame, function and module, the method's
    /// symbols and metadata, the IL offset and the range of the sequence point there.
    /// </summary>
    public (ICorDebugProcess, ICorFrame, ICorDebugFunction, ICorDebugModule, IManagedSymbolMethod, MethodSpecification, uint, uint, SequencePointRange?)
      GetStepProperties([NotNull] ICorThread thread)
    {
      var frame = CorFrame.Create(thread.CorDebugThread.GetActiveFrame());
      var function = frame?.GetFunctionSafe();
      var module = function?.GetModule();
      var methodToken = function?.GetToken() ?? 0;
      var method = module == null ? null : AppDomainsManager.GetOrCreateModuleInfo(module).Symbols.GetMethod(methodToken, SymbolsSourceType.SequencePoints, false);
      var ilOffset = frame?.CorDebugFrame.GetILOffset() ?? 0;
      return (thread.CorDebugThread.GetProcess(), frame, function, module, method, function?.GetMethodInfo(this), methodToken, ilOffset,
        StepContextUtils.GetSequencePointRange(method, ilOffset));
    }

    /// <summary>
    /// A step ended: the stepper's handlers step on, or the session stops there with TargetStopped.
    /// </summary>
    int ICorDebugManagedCallback.StepComplete(ICorDebugThread thread, ICorDebugStepper stepper, CorDebugStepReason reason)
    {
      lock (myLock)
        IsRunning = false;
      var corThread = ThreadsManager.GetThread(thread);
      if (Stepper.HandleStepComplete(corThread.Thread, CorAfterStepState.CreateState(this, corThread.Thread, stepper, reason)))
        return 0;
      // Deactivating clears the thread's step log, so the log is read first.
      var stepLog = Stepper.StepperLogger?.DumpLog(corThread.Id);
      Stepper.Deactivate(corThread.Thread);
      ThreadsManager.SetActiveThread(corThread);
      Stepper.OnDebuggerBreak();
      OnTargetEvent(new StepCompletedTargetEventArgs(stepLog) { Thread = corThread, IsStopEvent = true });
      return 0;
    }

    /// <summary>
    /// Moves the IP of the active thread's IL frame; a move the runtime refuses throws with its reason.
    /// </summary>
    public int SetNextStatement(int ilOffset, bool raiseNotification = true)
    {
      var frame = ThreadsManager.ActiveThread.Thread.CorDebugThread.GetActiveFrame().QIStrong<ICorDebugILFrame>();
      var hr = frame.SetIP((uint)ilOffset);
      hr.AssertSucceeded(CorDebugUtil.GetSetIPErrorMessage(hr));
      return ilOffset;
    }

    /// <summary>
    /// In mixed mode the host takes stop events first, and may keep one to send later.
    /// </summary>
    public void OnTargetEvent([NotNull] TargetEventArgs args)
    {
      if (args.IsStopEvent)
        IsStoppedOnException = args.Type == TargetEventType.ExceptionThrown || args.Type == TargetEventType.UnhandledException;
      if (MixedModeHost != null && MixedModeHost.HandleTargetEvent(SendTargetEvent, args))
        return;
      SendTargetEvent(args);
    }

    private void SendTargetEvent(TargetEventArgs args)
    {
      TargetEvent?.Invoke(this, args);
    }
  }
}
