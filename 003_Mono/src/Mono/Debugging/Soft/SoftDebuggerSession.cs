using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Debugger.Common;
using Debugger.Common.PathResolution;
using Debugger.Common.ProcessAttach;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Util;
using Mono.Debugger.Soft;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Events;
using Mono.Debugging.Client.ManagedSymbols;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.Evaluation;
using Mono.Debugging.ModuleSymbols;
using Mono.Debugging.Soft.Breakpoints;
using Mono.Debugging.Soft.RuntimeEvents;
using Mono.Debugging.Soft.SoftDebuggerAppDomainsInfo;
using Mono.Debugging.Soft.Steppers;
using Mono.Debugging.Soft.Threads;

namespace Mono.Debugging.Soft
{
  /// <summary>
  /// Debugs a program on the Mono runtime: starts it under the runtime's debugger agent, connects to
  /// the agent and turns the runtime's events into target events, on a thread of its own.
  /// </summary>
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftDebuggerSession : IDebuggerSessionInternal
  {
    private const int ConnectTimeoutMs = 30000;

    private readonly object myLock = new object();
    private Process myProcess;
    private ProcessInfo myProcessInfo;
    private Thread myEventThread;
    private string myProgramDirectory;

    public SoftDebuggerSession([NotNull] ILogger logger, [NotNull] SoftThreadsManager threadsManager)
    {
      Logger = logger;
      ThreadsManager = threadsManager;
    }

    public event EventHandler<TargetEventArgs> TargetEvent;

    [NotNull]
    public ILogger Logger { get; }

    [NotNull]
    public SoftThreadsManager ThreadsManager { get; }

    /// <summary>
    /// The address the runtime's debugger agent listens on; this machine unless the host sets another.
    /// </summary>
    [NotNull]
    public IPAddress AgentAddress { get; set; } = IPAddress.Loopback;

    [CanBeNull]
    public VirtualMachine VirtualMachine { get; private set; }

    public IDebuggerSessionOptions Options { get; private set; }

    public IEvaluationOptions EvaluationOptions => Options?.EvaluationOptions;

    public OutputWriterDelegate OutputWriter { get; set; }

    public bool IsRunning { get; private set; }

    public bool HasExited { get; private set; }

    public IThread ActiveThread => ThreadsManager.ActiveThread;

    IExpressionEvaluators IDebuggerSessionInternal.Evaluators => throw new NotSupportedException();

    [Injected]
    public IPathResolutionManager PathResolutionManager { get; private set; }

    /// <summary>
    /// The symbols of the session's modules, made from the module's file and the IDE's debug data.
    /// </summary>
    [Injected]
    public SessionModuleSymbols ModuleSymbols { get; private set; }

    [Injected]
    public SoftBreakEventsProcessor BreakEventsProcessor { get; private set; }

    [Injected]
    public SoftBreakpointsManager BreakpointsManager { get; private set; }

    [Injected]
    public SoftAppDomainsManager AppDomainsManager { get; private set; }

    [Injected]
    public SoftStepper Stepper { get; private set; }

    /// <summary>
    /// Evaluation is kept out of the build, so the session never evaluates; nor does an evaluation
    /// ask to stop on breakpoints.
    /// </summary>
    public bool IsEvaluating => false;

    public bool NeedStopOnBreakpoint => false;

    [NotNull]
    public ISignal<Unit> OnBreakOnEvaluation { get; } = new Signal<Unit>();

    /// <summary>
    /// Counts the times the program ran on after a stop; what was read of it before is stale then.
    /// </summary>
    public int DebuggeeTimestamp { get; private set; }

    /// <summary>
    /// The IL offset that the last set-next-statement moved to, until the next break event.
    /// </summary>
    public int? LastSetNextStatementIlOffset { get; set; }

    /// <summary>
    /// Reports the throws that no handler catches, of any exception type.
    /// </summary>
    public ExceptionEventRequest UnhandledExceptionRequest { get; private set; }

    /// <summary>
    /// The exception each stopped thread (by its id) stopped on.
    /// </summary>
    [NotNull]
    public Dictionary<long, ObjectMirror> ActiveExceptionsByThread { get; } = new Dictionary<long, ObjectMirror>();

    /// <summary>
    /// The assemblies steps are kept to; null for all.
    /// </summary>
    [CanBeNull]
    public IList<AssemblyMirror> AssemblyFilters { get; set; }

    public event EventHandler<NotificationEventArgs> TargetNotificationSent;

    public void RaiseTargetNotificationSent(string message, NotificationType type, NotificationSubject subject)
    {
      TargetNotificationSent?.Invoke(this, new NotificationEventArgs(message, type, subject, false));
    }

    public IReadOnlyList<IThread> GetThreads()
    {
      return ThreadsManager.GetThreads();
    }

    public ProcessInfo GetProcessInfo()
    {
      return myProcessInfo;
    }

    /// <summary>
    /// Starts the program suspended under the debugger agent, connects to it and starts the event
    /// loop. TargetReady follows once the runtime has started; the program runs after that.
    /// </summary>
    public void Run(DebuggerStartInfo startInfo, IDebuggerSessionOptions options)
    {
      Options = options;
      myProgramDirectory = Path.GetDirectoryName(Path.GetFullPath(startInfo.Command));
      var endPoint = new IPEndPoint(AgentAddress, GetFreePort(AgentAddress));
      var processStartInfo = new ProcessStartInfo("mono",
        $"--debug --debugger-agent=transport=dt_socket,address={endPoint},server=y,suspend=y \"{startInfo.Command}\" {startInfo.Arguments}")
      {
        UseShellExecute = false,
        CreateNoWindow = true,
        RedirectStandardOutput = true,
        RedirectStandardError = true,
        WorkingDirectory = startInfo.WorkingDirectory ?? ""
      };
      foreach (var envVar in startInfo.EnvironmentVariables)
        processStartInfo.EnvironmentVariables[envVar.Key] = envVar.Value;

      myProcess = Process.Start(processStartInfo)
                  ?? throw new DebuggerStartupException("Unable to start target process " + startInfo.Command + ".", false);
      myProcessInfo = new ProcessInfo(myProcess.Id, startInfo.Command);
      myProcess.OutputDataReceived += (sender, args) =>
      {
        if (args.Data != null)
          OnTargetOutput(false, args.Data);
      };
      myProcess.ErrorDataReceived += (sender, args) =>
      {
        if (args.Data != null)
          OnTargetOutput(true, args.Data);
      };
      myProcess.BeginOutputReadLine();
      myProcess.BeginErrorReadLine();

      VirtualMachine = Connect(endPoint);
      myEventThread = new Thread(RunEventLoop) { IsBackground = true, Name = "Soft debugger events" };
      myEventThread.Start();
    }

    /// <summary>
    /// Suspends the program quietly, without a target event.
    /// </summary>
    public void StopSession()
    {
      lock (myLock)
      {
        if (!IsRunning)
          return;
        VirtualMachine.Suspend();
        IsRunning = false;
      }
    }

    /// <summary>
    /// Suspends the program and reports TargetInterrupted on the active thread.
    /// </summary>
    public void Stop()
    {
      StopSession();
      OnTargetEvent(new TargetEventArgs(TargetEventType.TargetInterrupted) { Thread = ThreadsManager.ActiveThread });
    }

    public void Continue()
    {
      lock (myLock)
      {
        if (IsRunning || HasExited)
          return;
        Resume();
      }
    }

    /// <summary>
    /// Lets the runtime go after it suspended itself for an event, or after a stop.
    /// </summary>
    public void Resume()
    {
      lock (myLock)
      {
        IsRunning = true;
        VirtualMachine.Resume();
      }
    }

    /// <summary>
    /// Ends the program. TargetExited follows from the event loop.
    /// </summary>
    public void Exit()
    {
      try
      {
        if (myProcess != null && !myProcess.HasExited)
          myProcess.Kill();
      }
      catch (Exception ex)
      {
        Logger.Error(ex);
      }
    }

    /// <summary>
    /// Steps the active thread into the calls of its line.
    /// </summary>
    public void StepLine()
    {
      StepActiveThread(StepDepth.Into);
    }

    public void NextLine()
    {
      StepActiveThread(StepDepth.Over);
    }

    public void StepOut()
    {
      StepActiveThread(StepDepth.Out);
    }

    /// <summary>
    /// Steps into the call of the current line that the info's target names, through the calls before it.
    /// </summary>
    public void SmartStepLine([NotNull] SmartStepIntoInfo info)
    {
      Stepper.SmartStepInto(info);
    }

    /// <summary>
    /// Moves the active thread to the location at or after the IL offset in its current method.
    /// </summary>
    public int SetNextStatement(int ilOffset, bool raiseNotification = true)
    {
      var thread = ThreadsManager.ActiveThread.Thread;
      var location = thread.GetFrames()[0].Method.LocationAtILOffset(ilOffset);
      thread.SetIP(location);
      LastSetNextStatementIlOffset = location.ILOffset;
      return location.ILOffset;
    }

    private void StepActiveThread(StepDepth depth)
    {
      var stepContext = SoftStepContext.CreateStepContext(ThreadsManager.ActiveThread.Thread, StepSize.Line, this);
      Stepper.InitSteppingState(stepContext, depth == StepDepth.Into);
      Step(depth, stepContext);
    }

    public void IncrementDebuggeeTimestamp()
    {
      DebuggeeTimestamp++;
    }

    /// <summary>
    /// The program's own assemblies are those beside it.
    /// </summary>
    public bool IsUserAssembly([NotNull] AssemblyMirror assembly)
    {
      return Path.GetDirectoryName(assembly.Location) == myProgramDirectory;
    }

    /// <summary>
    /// Whether the source file of the top frame is on this machine.
    /// </summary>
    public bool CheckCurrentLocationExists([NotNull] ICallStack callStack)
    {
      var fileName = callStack.TopFrame?.Properties.SourceLocation.FileName;
      return fileName != null && PathResolutionManager.CreateUserPathFrom(fileName).Path.ExistsFile;
    }

    [CanBeNull]
    public IManagedSequencePoint GetManagedSequencePoint([NotNull] Mono.Debugger.Soft.StackFrame frame, [NotNull] SoftDebuggerModuleInfo moduleInfo,
      SymbolsSourceType sourceType, bool canGetInfoFromHost)
    {
      return moduleInfo.Symbols.GetMethod((uint)frame.Method.MetadataToken, sourceType, canGetInfoFromHost)
        ?.GetCurrentSequencePoint((uint)frame.ILOffset);
    }

    /// <summary>
    /// Steps the thread from where it is stopped, as the stepper does.
    /// </summary>
    public void Step(StepDepth depth, StepSize size, [NotNull] ThreadMirror thread)
    {
      Step(depth, SoftStepContext.CreateStepContext(thread, size, this));
    }

    private void Step(StepDepth depth, SoftStepContext stepContext)
    {
      switch (depth)
      {
        case StepDepth.Into:
          Stepper.StepInto(stepContext);
          break;
        case StepDepth.Over:
          Stepper.StepOver(stepContext);
          break;
        case StepDepth.Out:
          Stepper.StepOut(stepContext);
          break;
      }
    }

    /// <summary>
    /// Ends the step in progress, if any, and returns its request.
    /// </summary>
    [CanBeNull]
    public StepEventRequest DisableStepRequestIfNeeded()
    {
      var request = Stepper.UnregisterStepRequest();
      request?.Disable();
      return request;
    }

    /// <summary>
    /// The debugger's own messages about the program go to the session's log.
    /// </summary>
    public void OnDebuggerOutput(bool isStderr, string text)
    {
      Logger.Log(isStderr ? LoggingLevel.ERROR : LoggingLevel.INFO, text);
    }

    public void OnTargetEvent([NotNull] TargetEventArgs args)
    {
      args.Process = args.Process ?? myProcessInfo;
      TargetEvent?.Invoke(this, args);
    }

    /// <summary>
    /// A line break is appended to each line of the program's output.
    /// </summary>
    public void OnTargetOutput(bool isStderr, string text)
    {
      OutputWriter?.Invoke(isStderr, text + Environment.NewLine);
    }

    private VirtualMachine Connect(IPEndPoint endPoint)
    {
      var stopwatch = Stopwatch.StartNew();
      while (true)
      {
        try
        {
          return VirtualMachineManager.Connect(endPoint);
        }
        catch (SocketException) when (!myProcess.HasExited && stopwatch.ElapsedMilliseconds < ConnectTimeoutMs)
        {
          Thread.Sleep(100);
        }
        catch (Exception ex)
        {
          Exit();
          throw new DebuggerStartupException($"Unable to connect to the debugger agent at {endPoint}: {ex.Message}", false);
        }
      }
    }

    private void RunEventLoop()
    {
      var vm = VirtualMachine;
      try
      {
        while (true)
        {
          var eventSet = vm.GetNextEventSet();
          // The agent, started with suspend=y, holds the runtime at VMStart whatever the set's policy.
          var suspended = eventSet.SuspendPolicy != SuspendPolicy.None;
          var exited = false;
          Event breakEvent = null;
          foreach (var ev in eventSet.Events)
          {
            suspended |= ev.EventType == EventType.VMStart;
            if (IsBreakEvent(ev))
              breakEvent = breakEvent ?? ev;
            else
              exited |= HandleEvent(vm, ev);
          }
          if (exited)
            break;
          // The processor resumes the runtime, or reports a stop and leaves it suspended until Continue.
          if (breakEvent != null)
            HandleBreakEvent(breakEvent);
          else if (suspended)
            Resume();
        }
      }
      catch (VMDisconnectedException)
      {
      }
      catch (Exception ex)
      {
        Logger.Error(ex);
      }
      OnExited();
    }

    /// <summary>
    /// Returns true when the runtime has gone.
    /// </summary>
    private bool HandleEvent(VirtualMachine vm, Event ev)
    {
      switch (ev.EventType)
      {
        case EventType.VMStart:
          vm.EnableEvents(new[] { EventType.ThreadStart, EventType.ThreadDeath }, SuspendPolicy.None);
          foreach (var thread in vm.GetThreads())
            ThreadsManager.GetThread(thread);
          // The thread that starts the runtime runs Main; it is the active one until a stop says otherwise.
          ThreadsManager.SetActiveThread(ev.Thread);
          UnhandledExceptionRequest = vm.CreateExceptionRequest(null, false, true);
          UnhandledExceptionRequest.Enable();
          BreakpointsManager.ActivateBreakEvents();
          OnTargetEvent(new TargetEventArgs(TargetEventType.TargetReady) { Thread = ThreadsManager.ActiveThread });
          return false;
        case EventType.TypeLoad:
          var type = ((TypeLoadEvent)ev).Type;
          AppDomainsManager.GetOrCreateModuleInfo(type.Module).AddType(type);
          BreakpointsManager.BindBreakEventsForType(type, type.Module, BreakpointsManager.BreakEvents);
          return false;
        case EventType.ThreadStart:
          OnTargetEvent(new TargetEventArgs(TargetEventType.ThreadStarted) { Thread = ThreadsManager.GetThread(ev.Thread) });
          return false;
        case EventType.ThreadDeath:
          var stopped = ThreadsManager.GetThread(ev.Thread);
          ThreadsManager.RemoveThread(ev.Thread);
          OnTargetEvent(new TargetEventArgs(TargetEventType.ThreadStopped) { Thread = stopped });
          return false;
        case EventType.VMDeath:
        case EventType.VMDisconnect:
          return true;
        default:
          return false;
      }
    }

    private static bool IsBreakEvent(Event ev)
    {
      return ev.EventType == EventType.Breakpoint || ev.EventType == EventType.Exception ||
             ev.EventType == EventType.Step || ev.EventType == EventType.UserBreak;
    }

    /// <summary>
    /// The runtime is suspended for the event; the event's thread is the one looked at.
    /// </summary>
    private void HandleBreakEvent(Event ev)
    {
      lock (myLock)
        IsRunning = false;
      ThreadsManager.SetActiveThread(ev.Thread);
      BreakEventsProcessor.HandleBreakEventSet(ev, ev.Thread);
    }

    /// <summary>
    /// Waits for the program's output to be read to its end, so that TargetExited comes after it.
    /// </summary>
    private void OnExited()
    {
      lock (myLock)
      {
        if (HasExited)
          return;
        IsRunning = false;
        HasExited = true;
      }
      myProcess.WaitForExit();
      ThreadsManager.Clear();
      OnTargetEvent(new TargetEventArgs(TargetEventType.TargetExited));
    }

    private static int GetFreePort(IPAddress address)
    {
      var listener = new TcpListener(address, 0);
      listener.Start();
      var port = ((IPEndPoint)listener.LocalEndpoint).Port;
      listener.Stop();
      return port;
    }
  }
}
