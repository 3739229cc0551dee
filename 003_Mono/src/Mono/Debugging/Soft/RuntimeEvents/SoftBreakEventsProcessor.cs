/*
 * Decides, for each break event the Mono soft debugger reports (exception, breakpoint, step
 * completion or user break), whether the debuggee resumes, steps again or stops with a target
 * event raised on the session. HandleBreakEventSet is the entry point and dispatches on the event
 * type. Injected handler collections and catchpoint settings can suppress a stop. A stop goes
 * through ProcessBreak, which records the stack depth in myCurrentStackDepth; the next breakpoint
 * event reads that depth to spot a breakpoint hit right after a step. The thread's call stack is
 * built lazily, so paths that resume early never fetch it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Debugger.Common;
using JetBrains.Annotations;
using JetBrains.Core;
using JetBrains.Diagnostics;
using JetBrains.Diagnostics.StringInterpolation;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugger.Soft;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Breakpoints;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Events;
using Mono.Debugging.Soft.Breakpoints;
using Mono.Debugging.Soft.Exceptions;
using Mono.Debugging.Soft.Steppers;
using Mono.Debugging.Soft.Threads;
using Mono.Debugging.Soft.Utils;
using Mono.Debugging.Utils;

namespace Mono.Debugging.Soft.RuntimeEvents
{
  /// <summary>
  /// The class has no constructor, and every dependency comes through the [Injected] properties
  /// below, so they must all be set before HandleBreakEventSet is called.
  /// </summary>
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftBreakEventsProcessor
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<SoftBreakEventsProcessor>();

    [Injected]
    public SoftDebuggerSession Session { get; protected internal set; }

    [Injected]
    public SoftThreadsManager ThreadsManager { get; protected internal set; }

    [Injected]
    public SoftRuntimeEventsManager RuntimeEventsManager { get; protected internal set; }

    [Injected]
    internal IEnumerable<IBreakpointHandler> BreakpointHandlers { get; set; }

    [Injected]
    internal IEnumerable<ISoftDebuggerUnhandledExceptionHandler> UnhandledExceptionHandlers { get; set; }

    [Injected]
    internal IEnumerable<ISoftDebuggerNonUserHandledExceptionHandler> NonUserHandledExceptionHandlers { get; set; }

    /// <summary> Current stack depth (number of frames). </summary>
    /// <remarks> Required to check whether we should reschedule current step. </remarks>
    private int myCurrentStackDepth;

    /// <summary>
    /// currentThread is only passed on to ProcessBreak as the thread for the event args.
    /// eventThread, taken from the event itself, supplies the call stack and is matched against the
    /// active step request.
    /// </summary>
    public void HandleBreakEventSet(Event @event, ThreadMirror currentThread)
    {
      // Once the session has exited the event is dropped without resuming, because there is
      // nothing left to resume.
      if (Session.HasExited)
        return;

      // A break hit while an evaluation runs, and the session is not set to stop on breakpoints,
      // is skipped and the debuggee resumed, so the evaluation is not interrupted.
      if (Session.IsEvaluating && !Session.NeedStopOnBreakpoint)
      {
        ourLogger.Trace("The current evaluation was aborted, so we skip the break event");
        Session.Resume();
        return;
      }

      if (Session.NeedStopOnBreakpoint)
      {
        // The debuggee timestamp is incremented only when NeedStopOnBreakpoint is set.
        Session.IncrementDebuggeeTimestamp();
      }

      var eventThread = @event.Thread;
      ourLogger.Trace($"Break event is triggered on thread {eventThread.GetDebuggerThread(Session)}");

      // The call stack, top frame and IL offset are computed on first access only. The offset is
      // -1 when the top frame is missing or is not an IStackFrame<StackFrame>.
      var backtraceInfo = new Lazy<BacktraceInfo>(() =>
      {
        var callStack = Session.ThreadsManager.GetThread(eventThread).CallStack;
        var topFrame = callStack.TopFrame as IStackFrame<StackFrame>;
        var currentProgramCounter = topFrame?.Frame.ILOffset ?? -1;
        return new BacktraceInfo(callStack, topFrame, currentProgramCounter);
      });

      ourLogger.WhenTrace()?.Log($"Updated current_thread: {ThreadsManager.ActiveThread?.Id ?? -1}");

      // The offset is read once and cleared at once, so it only affects the first break event
      // after a set-next-statement.
      var setNextStatementIlOffset = Session.LastSetNextStatementIlOffset;
      Session.LastSetNextStatementIlOffset = null;

      // Returns true only if all of these hold: a step is active on this same thread, a bound
      // breakpoint sits at the current IL offset, the frame count equals the depth recorded at the
      // last stop, and that offset is the set-next-statement target. Example: the next statement
      // is set to offset 16 and a step then hits a breakpoint at 16 at the same depth, so the step
      // is redone instead of stopping. With no recorded offset the comparison fails and the
      // breakpoint stops normally.
      bool IsBreakPointResumeRequired(StepEventRequest stepEventRequest,
        BreakEventInfo<ModuleMirror> breakEventInfo)
      {
        if (stepEventRequest != null)
        {
          if (eventThread.Id == stepEventRequest.Thread.Id)
          {
            // Check to see if it's at the same location
            if (breakEventInfo.BindingBreakEvents.OfType<SoftDebuggerBindingBreakpointRequest>()
                  .FirstOrDefault(x => x.Offset == backtraceInfo.Value.CurrentAddress) != null)
            {
              // We just hit the breakpoint immediately after a step.
              if (myCurrentStackDepth == eventThread.GetFrames().Length)
              {
                return setNextStatementIlOffset == backtraceInfo.Value.CurrentAddress;
              }
            }
          }
        }

        return false;
      }

      switch (@event.EventType)
      {
        case EventType.Exception:
        {
          ProcessException(@event, currentThread, eventThread, backtraceInfo);
          break;
        }
        case EventType.Breakpoint:
        {
          // The step request stays active on the paths that resume, so a step in progress goes on
          // past a breakpoint that doesn't stop it; it is disabled before redoing the step or stopping.
          var stepEventRequest = Session.Stepper.ActiveStepEventRequest;
          var breakpointEvent = (BreakpointEvent) @event;

          // The first handler that returns true consumes the event and the debuggee resumes; later
          // handlers are not asked.
          foreach (var handler in BreakpointHandlers)
          {
            if (handler.HandleBreakpoint(breakpointEvent))
            {
              Session.Resume();
              return;
            }
          }

          if (SoftBreakEventsUtil.HandleBreakpoint(Session, eventThread, breakpointEvent.Request))
          {
            Session.Resume();
            break;
          }

          // A breakpoint request the breakpoints manager doesn't know is resumed rather than
          // reported.
          var breakEventInfo = Session.BreakpointsManager.GetBreakEventInfo(breakpointEvent.Request);
          if (breakEventInfo == null)
          {
            Session.Resume();
            break;
          }

          // The step request is disabled before Step issues a new one with the same depth and
          // size.
          if (IsBreakPointResumeRequired(stepEventRequest, breakEventInfo))
          {
            Session.DisableStepRequestIfNeeded();
            RedoCurrentStep(stepEventRequest);
            break;
          }

          var breakEvent = breakEventInfo.BreakEvent;
          // Breakpoints flagged NonUserBreakpoint skip the attribute and assembly filter in
          // IgnoreBreakpoint; it also runs only when a top frame is available.
          if (!breakEvent.NonUserBreakpoint && backtraceInfo.Value.TopFrame != null &&
              IgnoreBreakpoint(backtraceInfo.Value.TopFrame.Frame.Method))
          {
            Session.Resume();
            break;
          }

          // The active step is cancelled before stopping, so it cannot fire again after the user
          // has already been shown this breakpoint.
          Session.DisableStepRequestIfNeeded();
          if (Session.NeedStopOnBreakpoint)
          {
            Session.OnBreakOnEvaluation.Fire(Unit.Instance);
          }

          ProcessBreak(backtraceInfo.Value.CallStack, TargetEventType.TargetHitBreakpoint, breakEvent, currentThread);
          break;
        }
        case EventType.Step:
        {
          // The step request is disabled before ProcessStep, so the stepper starts from a state
          // with no step pending.
          Session.DisableStepRequestIfNeeded();

          var stepEventRequest = @event.Request as StepEventRequest;
          ProcessStep(stepEventRequest, eventThread, backtraceInfo.Value.CallStack, backtraceInfo.Value.TopFrame);

          break;
        }
        // A user break is reported as TargetInterrupted and has no break event attached.
        case EventType.UserBreak:
        {
          Session.DisableStepRequestIfNeeded();
          if (Session.NeedStopOnBreakpoint)
          {
            Session.OnBreakOnEvaluation.Fire(Unit.Instance);
          }

          ProcessBreak(backtraceInfo.Value.CallStack, TargetEventType.TargetInterrupted, null, currentThread);
          break;
        }
        default:
          // Any other event type is an error and throws instead of leaving the debuggee suspended
          // without notice.
          throw new Exception("Break event set had unexpected event type " + @event.GetType());
      }
    }

    /// <summary>
    /// Resumes at each early exit: a null exception object, no matching catchpoint, or a non-empty
    /// error from the catchpoint source and handler validation. The user-code flag is computed
    /// before the catchpoint search and is used by both the unhandled and the handled branch.
    /// </summary>
    private void ProcessException(Event @event, ThreadMirror currentThread, ThreadMirror eventThread,
      Lazy<BacktraceInfo> backtraceInfo)
    {
      var ev = (ExceptionEvent) @event;
      var exception = ev.Exception;
      if (exception == null)
      {
        ourLogger.Error("Received exception event, but exception is null. Continue process");
        Session.Resume();
        return;
      }

      ourLogger.WhenTrace()?.Log("Received exception: " + exception.Type.FullName);

      var exceptionOccursInUserCode = ExceptionInUserCode(ev);
      var catchpoint = FindCatchpoint(ev);
      if (catchpoint == null)
      {
        Session.Resume();
        return;
      }

      var sourceError =
        BreakEventsUtil.ValidateCatchpointSourceAndHandlerConditions(catchpoint, exceptionOccursInUserCode);
      if (!string.IsNullOrEmpty(sourceError))
      {
        ourLogger.Trace(sourceError);
        Session.Resume();
        return;
      }

      // The request is compared by reference with the session's unhandled-exception request; every
      // other exception request takes the handled path.
      if (@event.Request == Session.UnhandledExceptionRequest)
      {
        var eventArgs = GetUnhandledExceptionEventArgs(exception, exceptionOccursInUserCode, catchpoint);
        if (eventArgs == null)
        {
          Session.Resume();
          return;
        }

        Session.DisableStepRequestIfNeeded();
        // The exception is stored under the debugger thread id before the stop is raised,
        // overwriting any earlier entry for that thread.
        Session.ActiveExceptionsByThread[eventThread.GetDebuggerThread(Session).Id] = exception;

        ProcessBreak(backtraceInfo.Value.CallStack, eventArgs, catchpoint, currentThread);
        return;
      }

      GetHandledExceptionEventArgs(currentThread, eventThread, backtraceInfo, exception, exceptionOccursInUserCode,
        catchpoint);
    }

    /// <summary>
    /// Despite its name this method acts on the event: it either stops or resumes. It stops only
    /// when BreakIfHandledByUserCode is set, ShouldContinueOnHandledCatchpoint returns false, and
    /// no non-user handler asks to continue. The top frame is passed as a lambda, so the backtrace
    /// is built only if that check needs it.
    /// </summary>
    private void GetHandledExceptionEventArgs(
      ThreadMirror currentThread,
      ThreadMirror eventThread,
      Lazy<BacktraceInfo> backtraceInfo,
      ObjectMirror exception,
      bool exceptionOccursInUserCode,
      Catchpoint catchpoint)
    {
      ourLogger.WhenTrace()?.Log("Received handled exception of type " + exception.Type.FullName);

      if (catchpoint.BreakIfHandledByUserCode &&
          !catchpoint.ShouldContinueOnHandledCatchpoint(ExceptionHandlerFrameKind.NotHandled, ourLogger, Session,
            () => backtraceInfo.Value.TopFrame, exception.Type.FullName))
      {
        foreach (var handler in NonUserHandledExceptionHandlers)
        {
          // A handler that throws is logged and skipped. It neither suppresses the stop nor keeps
          // the other handlers from being asked.
          try
          {
            if (!handler.ShouldContinueOnException(exception))
              continue;

            ourLogger.WhenTrace()?.Log($"Non-user handled exception handler of type {handler.GetType()} " +
                                       "suppressed break on exception of type " + exception.Type.FullName);
            Session.Resume();
            return;
          }
          catch (Exception e)
          {
            ourLogger.Error(e);
          }
        }

        Session.DisableStepRequestIfNeeded();
        Session.ActiveExceptionsByThread[eventThread.GetDebuggerThread(Session).Id] = exception;

        ProcessBreak(backtraceInfo.Value.CallStack,
          new ExceptionTargetEventArgs(TargetEventType.ExceptionThrown, true, exceptionOccursInUserCode,
            catchpoint.ExceptionName, true), catchpoint, currentThread);
        return;
      }

      // Only the log text depends on the user-code flag; the debuggee resumes either way.
      ourLogger.WhenTrace()?.Log(exceptionOccursInUserCode
        ? "Should continue on exception " + exception.Type.FullName + "."
        : "Exception is not in user code, don't need to stop.");
      Session.Resume();
    }

    /// <summary>
    /// Null means resume. The checks run in order: VerifyBreakActionOnHit returning true,
    /// BreakIfUnhandled being off, or any handler asking to continue each return null. Only when
    /// all of these pass are UnhandledException args built.
    /// </summary>
    [CanBeNull]
    private ExceptionTargetEventArgs GetUnhandledExceptionEventArgs(ObjectMirror exception,
      bool exceptionOccursInUserCode, Catchpoint catchpoint)
    {
      if (catchpoint.VerifyBreakActionOnHit())
      {
        ourLogger.Trace("Catchpoint for unhandled exception is disabled, continue.");
        return null;
      }

      ourLogger.WhenTrace()?.Log("Received unhandled exception of type " + exception.Type.FullName);

      if (!catchpoint.BreakIfUnhandled)
      {
        ourLogger.WhenTrace()?.Log("Breaking on unhandled exception " + exception.Type.FullName +
                                   " is disabled, continue.");
        return null;
      }

      foreach (var handler in UnhandledExceptionHandlers)
      {
        try
        {
          if (!handler.ShouldContinueOnException(exception))
            continue;

          ourLogger.WhenTrace()?.Log($"Unhandled exception handler of type {handler.GetType()} " +
                                     "suppressed break on exception of type " + exception.Type.FullName);
          return null;
        }
        catch (Exception e)
        {
          ourLogger.Error(e);
        }
      }

      return new ExceptionTargetEventArgs(TargetEventType.UnhandledException, false, exceptionOccursInUserCode,
        catchpoint.ExceptionName, true);
    }

    /// <summary>
    /// Records the current depth, may step over the location instead of stopping, and otherwise
    /// fills in the args and raises them through Session.OnTargetEvent after notifying the stepper.
    /// </summary>
    private void ProcessBreak(
      ICallStack callStack,
      TargetEventArgs args,
      BreakEvent breakEvent,
      ThreadMirror thread)
    {
      ourLogger.WhenTrace()?.Log($"Processing break for break event of type {args.Type} on thread {thread.GetDebuggerThread(Session)}");

      // The depth is recorded even on the step-over path below, so the next breakpoint compares
      // against this frame count.
      myCurrentStackDepth = callStack.FrameCount;

      var topFrame = callStack.TopFrame as IStackFrame<StackFrame>;

      // All of these must hold: a typed top frame that is not a native transition, a location that
      // can't be found on disk, external source debugging enabled, and non-user code. In that case
      // the managed sequence point decides whether to stop here at all.
      if (topFrame != null && !topFrame.Frame.IsNativeTransition
                           && !Session.CheckCurrentLocationExists(callStack) && Session.Options.EnableExternalSourceDebug && topFrame.IsNonUserCode())
      {
        ourLogger.WhenTrace()?.Log($"Frame {topFrame.Properties.SourceLocation} is not a native transition, " +
                                   "this location doesn't exist (including Path Translation), external source debug is enabled," +
                                   $"frame origin = {topFrame.Properties.FrameOrigin}");

        var moduleInfo = Session.AppDomainsManager.GetOrCreateModuleInfo(topFrame.Frame.Method.DeclaringType.Module);
        var seqPoint =
          Session.GetManagedSequencePoint(topFrame.Frame, moduleInfo, SymbolsSourceType.Any, false);

        if (seqPoint == null || seqPoint.IsHidden)
        {
          ourLogger.WhenTrace()?.Log((seqPoint == null
              ? "Managed sequence point for location doesn't exist, step over it."
              : "Managed sequence point for location is hidden, step over it."));

          // When there is no sequence point, or it is hidden, a minimal step over is started and
          // no target event is raised, so the debugger never stops at a location it can't show.
          Session.Step(StepDepth.Over, StepSize.Min, thread);

          return;
        }

        ourLogger.WhenTrace()?.Log($"Refreshing stack frame {topFrame.Properties.SourceLocation}...");
      }

      // Eternal suspend breaker mode is switched off only on the path that actually stops.
      RuntimeEventsManager.SetEternalSuspendBreakerModeEnabled(false);

      args.Process = Session.GetProcessInfo();
      args.Thread = ThreadsManager.GetThread(thread);
      args.BreakEvent = breakEvent;

      Session.Stepper.OnDebuggerBreak();
      Session.OnTargetEvent(args);
    }

    private void ProcessBreak(ICallStack callStack,
      TargetEventType eventType, BreakEvent breakEvent, ThreadMirror thread)
    {
      ProcessBreak(callStack, new TargetEventArgs(eventType), breakEvent, thread);
    }

    /// <summary>
    /// Repeats the interrupted step with the request's own depth, size and thread.
    /// </summary>
    private void RedoCurrentStep(StepEventRequest request)
    {
      var depth = request.Depth;
      var size = request.Size;
      Session.Step(depth, size, request.Thread);
    }

    /// <summary>
    /// When HandleStepComplete returns true the stepper has dealt with the event itself and nothing
    /// is reported. Otherwise the stepped thread becomes active, and the step-completed args carry
    /// the stepper log dump for that thread, or null when no stepper logger exists.
    /// </summary>
    private void ProcessStep(StepEventRequest stepRequest,
      [NotNull] ThreadMirror thread,
      [NotNull] ICallStack callStack,
      IStackFrame<StackFrame> frame)
    {
      if (Session.Stepper.HandleStepComplete(thread,
        new SoftAfterStepState(thread, stepRequest, callStack, frame, Session)))
      {
        return;
      }

      ThreadsManager.SetActiveThread(thread);
      ProcessBreak(callStack,
        new StepCompletedTargetEventArgs(Session.Stepper.StepperLogger?.DumpLog(thread.ThreadId)), null,
        thread);
    }

    /// <summary>
    /// Events flagged dangerous always count as non-user code. Otherwise the result follows the
    /// current top frame, and a thread with no frames counts as non-user code.
    /// </summary>
    private bool ExceptionInUserCode(ExceptionEvent ev)
    {
      if (ev.IsDangerousExceptionEvent())
        return false;

      var topFrame = ThreadsManager.GetThread(ev.Thread).CallStack.TopFrame;

      return topFrame != null && topFrame.IsUserCode();
    }

    /// <summary>
    /// A method outside the user assemblies is ignored when ProjectAssembliesOnly is on. Otherwise
    /// the first known debugger attribute on the method decides. DebuggerNonUserCode on the method
    /// ignores the breakpoint only under ProjectAssembliesOnly, and in that mode it is the only
    /// class-level attribute checked.
    /// </summary>
    private bool IgnoreBreakpoint(MethodMirror method)
    {
      if (Session.Options.ProjectAssembliesOnly && !Session.IsUserAssembly(method.DeclaringType.Assembly))
      {
        return true;
      }

      // Check the DebuggerHiddenAttribute, DebuggerStepThroughAttribute and ProjectAssembliesOnly property
      if (Session.VirtualMachine.Version.AtLeast(2, 21))
      {
        // Method attributes are read only when the VM reports version 2.21 or later; older VMs go
        // straight to the class-level check.
        var customAttrs = method.GetCustomAttributes(false);
        foreach (var attr in customAttrs)
        {
          switch (attr.Constructor.DeclaringType.FullName)
          {
            case "System.Diagnostics.DebuggerHiddenAttribute":
              return true;
            case "System.Diagnostics.DebuggerStepThroughAttribute":
              return true;
            case "System.Diagnostics.DebuggerNonUserCodeAttribute":
              return Session.Options.ProjectAssembliesOnly;
            case "System.Diagnostics.DebuggerStepperBoundaryAttribute":
              return true;
          }
        }
      }

      //check to ProjectAssembliesOnly on the class of the method
      if (Session.Options.ProjectAssembliesOnly)
      {
        var customAttrs = method.DeclaringType.GetCustomAttributes(false);
        foreach (var attr in customAttrs)
        {
          switch (attr.Constructor.DeclaringType.FullName)
          {
            case "System.Diagnostics.DebuggerNonUserCodeAttribute":
              // Inside this branch ProjectAssembliesOnly is already true, so a class marked
              // DebuggerNonUserCode always causes the breakpoint to be ignored.
              return Session.Options.ProjectAssembliesOnly;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Walks every catchpoint that has break event info. With IncludeSubclasses a bound type
    /// matches when it is a base of the thrown type and derives from the best match so far, which
    /// starts as the request's exception type. Without it the bound type must equal the thrown
    /// type. Example: with no request type, an IOException catchpoint matches a
    /// FileNotFoundException and becomes the best match. A later FileNotFoundException catchpoint
    /// narrows the match further, since IOException is assignable from it.
    /// </summary>
    [CanBeNull]
    private Catchpoint FindCatchpoint([NotNull] ExceptionEvent exceptionEvent)
    {
      if (!(exceptionEvent.Request is ExceptionEventRequest request))
      {
        ourLogger.Error("Received exception event, but event request is not an ExceptionEventRequest");
        return null;
      }

      var exceptionObjectType = exceptionEvent.Exception.Type;
      BreakEventInfo<ModuleMirror> breakEventInfo = null;
      var catchpointExceptionType = request.ExceptionType;

      foreach (var catchpoint in Session.BreakpointsManager.GetCatchpoints())
      {
        try
        {
          var catchpointBreakEventInfo = Session.BreakpointsManager.GetBreakEventInfo(catchpoint);
          if (catchpointBreakEventInfo == null)
            continue;

          // A catchpoint for System.Exception with subclasses sets the result even before its
          // bound types are checked.
          if (catchpoint.ExceptionName == typeof(Exception).FullName && catchpoint.IncludeSubclasses)
          {
            breakEventInfo = catchpointBreakEventInfo;
          }

          if (catchpoint.ForGenericType() &&
              catchpoint.ExceptionName == exceptionObjectType.GetGenericTypeDefinitionSafe().FullName)
          {
            // A catchpoint on a generic type definition is bound to the concrete thrown type here.
            // This changes the breakpoints manager's state during the search.
            Session.BreakpointsManager.BindBreakEventsForType(exceptionObjectType, exceptionObjectType.Module,
              Enumerable.Repeat(catchpoint, 1));
          }

          foreach (var catchpointType in catchpointBreakEventInfo.BindingBreakEvents
            .OfType<SoftDebuggerBindingCatchpointRequest>()
            .Select(x => x.Type))
          {
            if (catchpoint.IncludeSubclasses)
            {
              if (!catchpointType.IsAssignableFrom(exceptionObjectType) ||
                  catchpointExceptionType != null && !catchpointExceptionType.IsAssignableFrom(catchpointType))
                continue;

              catchpointExceptionType = catchpointType;
              breakEventInfo = catchpointBreakEventInfo;
              break; // in case we found type with IncludeSubclasses we break because this type
              // is more nested currently than Exception
            }
            else
            {
              if (Equals(catchpointType, exceptionObjectType))
              {
                catchpointExceptionType = catchpointType;
                breakEventInfo = catchpointBreakEventInfo;
                break; // if equals we break cause we found root exception
              }
            }
          }
        }
        catch (Exception e)
        {
          /* Just skip breaking event if something gone wrong */
          ourLogger.Error(e, $"Failed to check inheritance info for catchpoint {catchpoint.ExceptionName}: {e}");
        }
      }

      // Null is returned when nothing matched, or when the matched break event is not a
      // Catchpoint.
      if (breakEventInfo == null)
      {
        ourLogger.WhenTrace()?.Log("Catchpoint for exception " + exceptionObjectType.FullName + " is not found");
        return null;
      }

      if (!(breakEventInfo.BreakEvent is Catchpoint result))
      {
        ourLogger.Error(
          $"Trying to handle catchpoint but actual break event is {breakEventInfo.BreakEvent}");
        return null;
      }

      return result;
    }
  }
}
