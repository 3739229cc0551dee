/*
 * Launches a target program as a plain child process and exposes it through the debugger session
 * interface, reporting only its start and exit. Run builds the start info with a merged
 * environment, starts and records the process, marks the session running and connected, then
 * raises TargetEvent with the TargetReady type. IsRunning is the state shared by Run, the
 * process's Exited callback and Exit: the callback calls Exit only while IsRunning is still true,
 * and Exit clears it before killing the process. Collaborators are inert stubs built in the
 * constructor, and most stepping, evaluation and inspection requests throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Debugger.Common.EnC;
using Mono.Debugging.Client.ManagedSymbols;
using Debugger.Common.MetadataAndPdb;
using Debugger.Common.PathResolution;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.Breakpoints;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Events;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.StartInfos;
using Mono.Debugging.Backend;
using Mono.Debugging.Backend.SyntheticVariable;
using Mono.Debugging.Client.MemoryView;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation;
using TypeSystem;
using Mono.Debugging.Utils;
using Mono.Debugging.Threading;
using Debugger.Common.ProcessAttach;
using Mono.Debugging.Tools;
using JetBrains.Lifetimes;

namespace Mono.Debugging.Client.DummyDebugger
{
  [DebuggerSessionComponent(typeof(DummyDebuggerType))]
  public class DummyDebuggerSession : IDebuggerSessionInternal
  {
    /// <summary>
    /// Run sets all three fields together, and they stay null until then. Because GetProcessInfo
    /// returns myProcessInfo, it gives null before a successful Run.
    /// </summary>
    ProcessStartInfo myProcessStartInfo;
    ProcessInfo myProcessInfo;
    Process myProcess;
    /// <summary>
    /// The code in this class raises only TargetEvent, with the TargetReady and TargetExited types,
    /// and TargetNotificationSent. The other events are declared for the interface and are not
    /// raised here.
    /// </summary>
    public event EventHandler<TargetEventArgs> TargetEvent;
    public event EventHandler TargetStarted;
    public event EventHandler<TargetEventArgs> TargetReady;
    public event EventHandler<TargetEventArgs> TargetStopped;
    public event EventHandler<TargetEventArgs> TargetInterrupted;
    public event EventHandler<TargetEventArgs> TargetHitBreakpoint;
    public event EventHandler<TargetEventArgs> TargetSignaled;
    public event EventHandler<TargetEventArgs> TargetExited;
    public event EventHandler<TargetEventArgs> TargetExceptionThrown;
    public event EventHandler<TargetEventArgs> TargetUnhandledException;
    public event EventHandler<TargetEventArgs> TargetThreadStarted;
    public event EventHandler<TargetEventArgs> TargetThreadStopped;
    public event EventHandler<BusyStateEventArgs> BusyStateChanged;
    public event EventHandler<NotificationEventArgs> TargetNotificationSent;
    public event EventHandler<ModuleLoadedEventArgs> ModuleLoaded;
    public event EventHandler<ModuleLoadedEventArgs> ModuleUnloaded;

    /// <summary>
    /// Is called when an exception is raised by this debugger.
    /// This allows the callee to post exceptions on the main UI thread.
    /// If no ExceptionHandler is set the exception is just raised holding the callstack.
    /// </summary>
    public ExceptionHandler ExceptionHandler { get; set; }

    public BreakpointTraceHandler BreakpointTraceHandler { get; set; }

    public BreakEventHitHandler CustomBreakEventHitHandler { get; set; }

    public bool AttachedToProcess
    {
      get { return false; }
    }

    public IThread ActiveThread
    {
      get { return null; }
    }

    public void SetActiveThread(long id)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Null until Run stores the options passed to it, which makes EvaluationOptions null as well.
    /// </summary>
    public IDebuggerSessionOptions Options { get; private set; }

    public IEvaluationOptions EvaluationOptions
    {
      get { return Options?.EvaluationOptions; }
    }

    public bool IsConnected { get; private set; }

    public bool IsRunning { get; private set; }

    /// <summary>
    /// Derived from IsRunning, so a session that has not yet been run reports HasExited as true.
    /// </summary>
    public bool HasExited
    {
      get { return !IsRunning; }
    }

    public OutputWriterDelegate OutputWriter { get; set; }
    public OutputWriterDelegate LogWriter { get; set; }
    public DebugWriterDelegate DebugWriter { get; set; }

    public bool CanCancelAsyncEvaluations
    {
      get { return false; }
    }

    public bool CanSetNextStatement
    {
      get { return false; }
    }

    public bool CanSetDataBreakpoints
    {
      get { return false; }
    }

    public bool CanPause
    {
      get { return false; }
    }

    public IOperationsController OperationsController { get; }
    
    /// <summary>
    /// Each collaborator is a fixed stub from this namespace. PathResolutionManager receives
    /// Lifetime.Eternal and empty resolver lists, and SymbolsKind starts as PortablePdb.
    /// </summary>
    public DummyDebuggerSession(ILogger logger)
    {
      OnBreakOnEvaluation = new Signal<Unit>();
      Logger = logger;
      BreakpointsManager = new DummyBreakpointManager();
      OperationsController = new DummyOperationsController();
      PathResolutionManager = new DummyPathResolutionManager(logger, Lifetime.Eternal, EmptyList<ISymbolToUserPathResolver>.Instance, EmptyList<IUserPathToSymbolResolver>.Instance);
      SymbolReaderFactory = new DummyManagedSymbolFactory();
      SymbolsKind = DebugSymbolsKind.PortablePdb;
      DebugDataProvider = new DummyDebugDataProvider();
      ObjectIdManager = new DummyObjectIdManager();
      DataBreakpoints = new DummyDataBreakpoints();
      HeapView = new DummyHeapView();
    }

    public void Run(DebuggerStartInfo startInfo, IDebuggerSessionOptions options)
    {
      // This changes the caller's start info object, not a local copy.
      startInfo.UseExternalConsole = true;
      // UseShellExecute must stay false because ProcessStartInfo does not apply custom
      // EnvironmentVariables under shell execution. Standard output and error are not redirected,
      // so this class never reads the target's output.
      myProcessStartInfo = new ProcessStartInfo(startInfo.Command, startInfo.Arguments)
      {
        CreateNoWindow = true,
        WorkingDirectory = startInfo.WorkingDirectory,
        RedirectStandardError = false,
        RedirectStandardOutput = false,
        UseShellExecute = false
      };
      // Parent variables are copied first and start-info variables second, so on a shared key the
      // start info wins. For example, PATH=A in the parent and PATH=B in startInfo leaves PATH=B.
      // Only the key names are logged, not the values.
      foreach(System.Collections.DictionaryEntry entry in Environment.GetEnvironmentVariables())
        {
            Logger.Info($"Adding env from parent process {entry.Key}");
            myProcessStartInfo.EnvironmentVariables[entry.Key.ToString()] = entry.Value.ToString();
        }
        foreach(var envVar in startInfo.EnvironmentVariables)
        {
            Logger.Info("Adding env from start info " + envVar.Key);
            myProcessStartInfo.EnvironmentVariables[envVar.Key] = envVar.Value;
        }
      // Process.Start can return null without throwing, and that case is turned into a
      // DebuggerStartupException naming the file.
      myProcess = Process.Start(myProcessStartInfo);
      if (myProcess == null)
      {
        throw new DebuggerStartupException("Unable to start target process " + myProcessStartInfo.FileName + ".", false);
      }
      // The session state is written only after the process has started, so a failed start leaves
      // Options, IsRunning and IsConnected as they were.
      myProcessInfo = new ProcessInfo(myProcess.Id, myProcessStartInfo.FileName);
      Options = options;
      IsRunning = true;
      IsConnected = true;
      myProcess.Exited += (sender, args) =>
      {
        // After Exit() has killed the process, IsRunning is already false and the exit is reported.
        if (IsRunning)
          Exit();
      };
      // Readiness goes out through the general TargetEvent with the TargetReady type; the separate
      // TargetReady event is not raised.
      TargetEvent?.Invoke(this, new TargetEventArgs(TargetEventType.TargetReady));
      // Without this, the Exited handler above would never be raised. It is set once the handler is
      // attached and ready is reported, and HasExited raises Exited itself for a target that had
      // already ended, whose exit the runtime's watch can miss.
      myProcess.EnableRaisingEvents = true;
      _ = myProcess.HasExited;
    }

    /// <summary>
    /// AttachToProcess, Detach and the stepping, next-statement, inspection, Continue and Stop
    /// members down to Exit all throw NotSupportedException.
    /// </summary>
    public void AttachToProcess(ProcessInfo proc, IDebuggerSessionOptions options)
    {
      throw new NotSupportedException();
    }

    public void Detach()
    {
      throw new NotSupportedException();
    }

    public void NextLine()
    {
      throw new NotSupportedException();
    }

    public void StepLine()
    {
      throw new NotSupportedException();
    }

    public void SmartStepLine(SmartStepIntoInfo info)
    {
      throw new NotSupportedException();
    }

    public void NextInstruction()
    {
      throw new NotSupportedException();
    }

    public void StepInstruction()
    {
      throw new NotSupportedException();
    }

    public void StepOut()
    {
      throw new NotSupportedException();
    }

    public void SetNextStatement(IUserDebugPath fileName, int line, int column, bool raiseNotification = true)
    {
      throw new NotSupportedException();
    }

    public int SetNextStatement(int ilOffset, bool raiseNotification = true)
    {
      throw new NotSupportedException();
    }

    public Task<IReadOnlyCollection<ActiveStatement>> GetActiveStatements(System.Threading.CancellationToken token)
    {
      throw new NotSupportedException();
    }

    public Task<MetadataAndPdbHolderHolder> GetMetadataAndPdb(Guid mvid)
    {
      throw new NotSupportedException();
    }

    public List<IValue> GetClassInstances(string className, long from, long count)
    {
      throw new NotSupportedException();
    }

    public void Continue()
    {
      throw new NotSupportedException();
    }

    public void Stop()
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// IsRunning is cleared before Kill so that the Exited callback set up in Run sees false and
    /// does not call Exit a second time.
    /// </summary>
    public void Exit()
    {
      IsRunning = false;
      // Failures from Kill or from TargetEvent handlers are logged, not rethrown. If Kill throws,
      // this call does not raise TargetExited.
      try
      {
        // For a live process HasExited is false, the negation is true, and Kill runs. Before any
        // Run, myProcess is null, the expression falls back to false, nothing is killed, and
        // TargetExited is still raised.
        if (!myProcess?.HasExited ?? false)
        {
          myProcess.Kill();
        }
        var eventArgs = new TargetEventArgs(TargetEventType.TargetExited);
        TargetEvent?.Invoke(this, eventArgs);
      }
      catch (Exception ex)
      {
        Logger.Error(ex);
      }
    }

    public ProcessInfo GetProcessInfo()
    {
      return myProcessInfo;
    }

    public void CancelAsyncEvaluations(CancellationPolicy cancellationPolicy = CancellationPolicy.OnSessionContinue)
    {
      throw new NotSupportedException();
    }

    public SmartStepIntoInfo GetSmartStepIntoInfo()
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Unlike BreakpointsManager.DeactivateBreakEvents, which does nothing, the session's own
    /// version throws.
    /// </summary>
    public void DeactivateBreakEvents()
    {
      throw new NotSupportedException();
    } 

    public IReadOnlyList<IThread> GetThreads()
    {
      throw new NotSupportedException();
    }

    public IBreakpointsManager BreakpointsManager { get; }
    public IPathResolutionManager PathResolutionManager { get; }

    public IManagedSymbolReaderFactory SymbolReaderFactory { get; }

    /// <summary>
    /// Marked [Injected] and given a protected internal setter; the constructor leaves it unset.
    /// </summary>
    [Injected]
    public IPrioritizedMembersManager PrioritizedMembersManager { get; protected internal set; }

    public IDebugDataProvider DebugDataProvider { get; }
    public DebugSymbolsKind SymbolsKind { get; set; }

    #region Target Output and Events

    public void RaiseTargetNotificationSent(string message, NotificationType type, NotificationSubject subject)
    {
      TargetNotificationSent?.Invoke(this, new NotificationEventArgs(message, type, subject, false));
    }

    public void RaiseDisabledBreakpointHitEvent(BreakEvent breakEvent)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Target output gets Environment.NewLine appended, while text passed to OnDebuggerOutput goes
    /// to LogWriter unchanged.
    /// </summary>
    public void OnTargetOutput(bool isStderr, string text)
    {
      OutputWriter?.Invoke(isStderr, text + Environment.NewLine);
    }

    public void OnDebuggerOutput(bool isStderr, string text)
    {
      LogWriter?.Invoke(isStderr, text);
    }

    /// <summary>
    /// Without a DebugWriter, the message goes to LogWriter as "[level:category] message". For
    /// example, level 2 with category "gc" gives "[2:gc] message".
    /// </summary>
    public void OnTargetDebug(int level, string category, string message)
    {
      if (DebugWriter != null)
        DebugWriter(level, category, message);
      else
        OnDebuggerOutput(false, $"[{level}:{category}] {message}");
    }

    /// <summary>
    /// Once the session has exited, and also before Run, an exception counts as handled. Otherwise
    /// the result is whatever ExceptionHandler returns, or false when no handler is set.
    /// </summary>
    public bool HandleException(Exception ex)
    {
      if (HasExited)
        return true;
      return ExceptionHandler != null && ExceptionHandler(ex);
    }

    public string SystemLinqAssemblyName { get { return "System.Linq"; } }

    #endregion Target Output and Events
    #region Logging

    public ILogger Logger { get; }

    #endregion Logging

    /// <summary>
    /// Reading Evaluators or TypeUniverse throws NotImplementedException.
    /// </summary>
    IExpressionEvaluators IDebuggerSessionInternal.Evaluators
    {
      get { throw new NotImplementedException(); }
    }

    public void SetEnableCustomNotification(bool enabled)
    {
    }

    public void DebugDump(IDebuggerSessionOptions options, DebugDumpStartInfo startInfo)
    {
      throw new NotSupportedException();
    }

    public bool ApplyDelta(EnCDelta delta, out string message)
    {
      throw new NotSupportedException();
    }
    public IObjectIdManager ObjectIdManager { get; }
    public IHeapView HeapView { get; }
    /// <summary>
    /// ValuePathExpressionRenderer, QueuedTasks and RuntimeObjectManager are get-only and not
    /// assigned in the constructor, so they read null.
    /// </summary>
    public IValuePathExpressionRenderer ValuePathExpressionRenderer { get; }

    public ITypeUniverse TypeUniverse { get { throw new NotImplementedException(); }}
    public IDataBreakpoints DataBreakpoints { get; }

    /// <summary>
    /// A new checker is built on each read from the injected SourceHashCheckerProvider, which must
    /// be set before this property is used.
    /// </summary>
    public SourceHashChecker HashChecker
    {
      get { return SourceHashCheckerProvider.GetSourceHashChecker(); }
    }

    public IQueuedTasks QueuedTasks { get; }

    public bool EnabledEncPauseMode(Lifetime lifetime)
    {
      return false;
    }

    public IDebuggerRuntimeObjectManager RuntimeObjectManager { get; }
   #region EvaluationState
   /// <summary>
   /// These evaluation hooks do nothing, and the flags below report that no evaluation is running.
   /// </summary>
   public void StartEvaluation(IValueFetchOptions evaluationOptions, string description)
   {
   }
 
   public void OnEvalBreak()
   {
   }
 
   public void OnEndEvaluation(IThread thread, bool needRestoreFrameOnEvalFinish = false)
   {
   }
 
   public bool IsEvaluating => false;
   public string EvalDescription => string.Empty;
   public bool IsEvalOnBreak => false;
   #endregion
 
   public void SkipBreakEventsForCurrentEvaluations()
   {
   }
 
   public ISignal<Unit> OnBreakOnEvaluation { get; }

   [Injected]
   public ISourceHashCheckerProvider SourceHashCheckerProvider { get; protected internal set; }

   public int DebuggeeTimestamp{ get { return 0; }}

   public int IncrementDebuggeeTimestamp()
   {
     return DebuggeeTimestamp;
   }
  }
}
