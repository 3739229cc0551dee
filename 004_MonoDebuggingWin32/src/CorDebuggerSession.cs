using System;
using System.Collections.Generic;
using Debugger.Common.PathResolution;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.UI.Interop;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Events;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.Evaluation;
using Mono.Debugging.ModuleSymbols;
using Mono.Debugging.Win32.Threads;

namespace Mono.Debugging.Win32
{
  /// <summary>
  /// Debugs a process through the CLR's debugging API. The host hands in the process; Run lets it
  /// go, and the session reads its threads and stops and continues it.
  /// </summary>
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorDebuggerSession : IDebuggerSessionInternal
  {
    private readonly object myLock = new object();

    public CorDebuggerSession([NotNull] ILogger logger, [NotNull] ICorDebugProcess corProcess, [NotNull] CorThreadsManager threadsManager)
    {
      Logger = logger;
      CorProcess = corProcess;
      ThreadsManager = threadsManager;
    }

    public event EventHandler<TargetEventArgs> TargetEvent;

    [NotNull]
    public ILogger Logger { get; }

    [NotNull]
    public ICorDebugProcess CorProcess { get; }

    [NotNull]
    public CorThreadsManager ThreadsManager { get; }

    public IDebuggerSessionOptions Options { get; private set; }

    public IEvaluationOptions EvaluationOptions => Options?.EvaluationOptions;

    public OutputWriterDelegate OutputWriter { get; set; }

    public bool IsRunning { get; private set; }

    public bool HasExited { get; private set; }

    public IThread ActiveThread => ThreadsManager.ActiveThread;

    IExpressionEvaluators IDebuggerSessionInternal.Evaluators => throw new NotImplementedException();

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
    /// Lets the process run and reports TargetReady.
    /// </summary>
    public void Run(DebuggerStartInfo startInfo, IDebuggerSessionOptions options)
    {
      Options = options;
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
      OnTargetEvent(new TargetEventArgs(TargetEventType.TargetInterrupted) { Thread = ActiveThread });
    }

    public void Continue()
    {
      lock (myLock)
      {
        if (IsRunning || HasExited)
          return;
        CorProcess.Continue(0).AssertSucceeded();
        IsRunning = true;
      }
    }

    /// <summary>
    /// Terminates the process and reports TargetExited.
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
      OnTargetEvent(new TargetEventArgs(TargetEventType.TargetExited));
    }

    // Cor stepping comes with its own issue.
    public void StepLine() => throw new NotImplementedException();

    public void NextLine() => throw new NotImplementedException();

    public void StepOut() => throw new NotImplementedException();

    public int SetNextStatement(int ilOffset, bool raiseNotification = true) => throw new NotImplementedException();

    public void OnTargetEvent([NotNull] TargetEventArgs args)
    {
      TargetEvent?.Invoke(this, args);
    }
  }
}
