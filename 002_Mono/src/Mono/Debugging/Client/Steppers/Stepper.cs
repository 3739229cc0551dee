/*
 * Drives stepping for one debugger session. Each public step command first notifies the injected
 * listeners, then offers the step to the additional steppers in descending priority, and falls
 * back to the subclass's DoStepInto, DoStepOver or DoStepOut. When a step completes,
 * HandleStepComplete runs the step handlers in descending priority until one claims the stop, then
 * carries out the strategy it returned. Per-thread stepping state lives in SteppingStates, filled
 * by InitSteppingState and emptied by Deactivate, and an optional StepLogger records a per-thread
 * trace. Exceptions from listeners, steppers or handlers are logged and do not stop the loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Threads;

namespace Mono.Debugging.Client.Steppers
{
  public abstract class Stepper<TThread, TAfterStepState, TStepContext>
    where TThread : class
    where TAfterStepState : AfterStepState<TThread, TStepContext>
    where TStepContext : StepContext<TThread>
  {
    /// <summary>
    /// Null until SetStepLoggingEnabled(true) is called. Each enable creates a fresh logger, so
    /// earlier trace text is dropped, and disabling sets it back to null.
    /// </summary>
    [CanBeNull]
    public StepLogger StepperLogger { get; private set; }

    // ReSharper disable once MemberCanBePrivate.Global
    [Injected]
    protected internal IEnumerable<IAdditionalStepper<TThread, TStepContext>> ExtraSteppers
    {
      get => myExtraSteppers;

      // Sorted by descending Priority and copied into a list once, so every step walks the
      // steppers in a fixed order without re-running the injected sequence.
      protected set => myExtraSteppers = value
        .OrderByDescending(x => x.Priority)
        .ToList();
    }

    // ReSharper disable once MemberCanBePrivate.Global
    [Injected]
    protected internal IEnumerable<IStepListener<TThread, TStepContext>> StepListeners { get; protected set; }

    // ReSharper disable once MemberCanBePrivate.Global
    [Injected]
    protected internal IEnumerable<IStepHandler<TThread, TAfterStepState, TStepContext>> StepHandlers
    {
      get => myStepHandlers;
      // Same ordering as the steppers, so the highest-priority handler gets the first chance to
      // claim a completed step.
      protected set => myStepHandlers = value
        .OrderByDescending(x => x.Priority)
        .ToList();
    }

    // ReSharper disable once MemberCanBePrivate.Global
    [Injected]
    protected internal IThreadsManager<TThread> ThreadsManager { get; set; }

    private IEnumerable<IAdditionalStepper<TThread, TStepContext>> myExtraSteppers;

    private IEnumerable<IStepHandler<TThread, TAfterStepState, TStepContext>> myStepHandlers;
    /// <summary>
    /// Keyed with the comparer passed to the constructor, since TThread is only constrained to be a
    /// class. An entry exists from InitSteppingState until Deactivate.
    /// </summary>
    protected readonly Dictionary<TThread, ThreadSteppingState> SteppingStates;
    protected readonly ILogger Logger;
    private readonly IDebuggerSession mySession;

    protected Stepper(ILogger logger, IDebuggerSession session, IEqualityComparer<TThread> equalityComparer)
    {
      SteppingStates = new Dictionary<TThread, ThreadSteppingState>(equalityComparer);
      Logger = logger;
      mySession = session;
    }

    [CanBeNull]
    protected TThread ActiveThread => ThreadsManager.ActiveThread?.Thread;

    /// <summary>
    /// Current stepping state of the thread or null
    /// </summary>
    [CanBeNull]
    protected ThreadSteppingState TryGetInitialSteppingState(TThread thread) => SteppingStates.GetValueOrDefault(thread);

    /// <summary>
    /// Any earlier state for the same thread is overwritten. The sequence point part comes from the
    /// subclass's GetSequencePointState.
    /// </summary>
    public ThreadSteppingState InitSteppingState(TStepContext stepContext, bool isInto)
    {
      var thread = stepContext.Thread;
      var result = new ThreadSteppingState(GetSequencePointState(thread, isInto, stepContext), isInto);
      SteppingStates[thread] = result;
      return result;
    }

    protected abstract SequencePointState GetSequencePointState(TThread thread, bool isInto, TStepContext stepContext);

    public bool HandleStepComplete(TThread thread, TAfterStepState state)
    {
      Logger.Trace($"Handle Step Complete, state: {state}");
      
      // The log is keyed by the thread id from the threads manager, which is the same key
      // Deactivate uses to clear it.
      StepperLogger?.Log(ThreadsManager.GetThread(thread).Id, "------------------------");
      StepperLogger?.Log(ThreadsManager.GetThread(thread).Id, $"Stepper is in the method {state.GetMethodPositionPresentation()}");
      
      // Returns false, the same result as when no handler claims the stop.
      if (mySession.Options.DisableSteppingHandlers)
      {
        Logger.Trace("Stepper handlers are disabled, continue breaking");
        return false;
      }

      // May be null when InitSteppingState was never called for this thread or the thread was
      // deactivated. Handlers receive it as is.
      var initialSteppingState = TryGetInitialSteppingState(thread);
      foreach (var stepHandler in StepHandlers)
      {
        try
        {
          // A handler that throws is logged and skipped, so the next one still gets its chance.
          // Only the first handler that does not answer ContinueBreaking wins.
          if (!CheckStepHandler(stepHandler, state, initialSteppingState))
            continue;
          Logger.Trace($"Step handler of type {stepHandler.GetType()} handled step complete");
          return true;

        }
        catch (Exception e)
        {
          Logger.Error(e, "Failed to call TryStepComplete");
        }
      }
      return false;
    }

    private bool CheckStepHandler(
      IStepHandler<TThread, TAfterStepState, TStepContext> stepHandler,
      TAfterStepState afterStepState,
      [CanBeNull] ThreadSteppingState initialSteppingState)
    {
      Logger.Trace($"Try handle step complete with {stepHandler.GetType()}");
      
      var handleResult = stepHandler.TryStepComplete(afterStepState, initialSteppingState);

      Logger.Trace($"Step handler of type {stepHandler.GetType().Name}, handle result: {handleResult}");
      // ContinueBreaking means not handled. Every other result performs its action here, building
      // a new step context from the after-step state, and counts as handled. StepRangeInto maps to
      // TryLeaveIgnoredFrame.
      switch (handleResult)
      {
        case StepHandleResult.ContinueBreaking:
          return false;
        case StepHandleResult.ContinueExecution:
          ThreadsManager.ContinueWithTimeStamp();
          break;
        case StepHandleResult.StepOut:
          StepOut(afterStepState.CreateStepContext());
          break;
        case StepHandleResult.StepInto:
          StepInto(afterStepState.CreateStepContext());
          break;
        case StepHandleResult.StepRangeInto:
          TryLeaveIgnoredFrame(afterStepState.CreateStepContext());
          break;
        case StepHandleResult.StepOver:
          StepOver(afterStepState.CreateStepContext());
          break;
        default:
          // An unknown value throws. HandleStepComplete catches it, logs it and moves on to the
          // next handler.
          throw new ArgumentOutOfRangeException(nameof(handleResult));
      }

      StepperLogger?.Log(afterStepState.GetThreadId(), $"Step completed is handled by {stepHandler.GetType().Name}, strategy: {handleResult}");

      return true;
    }

    public void DeactivateAll()
    {
      // Keys are copied first because Deactivate removes entries, and changing a Dictionary while
      // enumerating its keys would throw.
      foreach (var thread in SteppingStates.Keys.ToArray())
        Deactivate(thread);
    }

    public void Deactivate(TThread thread)
    {
      // The subclass hook runs before the entry is removed, so it can still read the thread's
      // stepping state.
      OnDeactivateThread(thread);
      SteppingStates.Remove(thread);
      StepperLogger?.Clear(ThreadsManager.GetThread(thread).Id);
    }

    protected abstract void OnDeactivateThread(TThread thread);

    public void Reset()
    {
      DeactivateAll();
    }

    public void SetStepLoggingEnabled(bool value)
    {
      StepperLogger = value ? new StepLogger() : null;
    }

    /// <summary>
    /// Listeners are told first, each in its own try. Then the extra steppers run in priority
    /// order, and the first one returning true ends the step. If none does, or all throw,
    /// DoStepInto performs the default step.
    /// </summary>
    public void StepInto(TStepContext stepContext)
    {
      StepperLogger?.Log(stepContext.ThreadId, "Step into executed");
      Logger.Trace($"Start step into on thread {stepContext.ThreadId}");
      foreach (var listener in StepListeners)
      {
        try
        {
          Logger.Trace($"Listen with {listener.GetType()}");
          listener.BeforeStepInto(stepContext);
        }
        catch (Exception e)
        {
          Logger.Error(e, "Failed to call BeforeStepInto");
        }
      }

      foreach (var stepper in ExtraSteppers)
      {
        try
        {
          Logger.Trace($"Try handle step into with {stepper.GetType()}");
          if (!stepper.TryStepInto(stepContext))
            continue;
          StepperLogger?.Log(stepContext.ThreadId, $"Handled step into by {stepper.GetType()}");
          Logger.Trace($"{stepper.GetType()} handled step into");
          return;
        }
        catch (Exception e)
        {
          Logger.Error(e, "Failed to call TryStepInto");
        }
      }

      DoStepInto(stepContext);
    }

    /// <summary>
    /// Same sequence as StepInto, with the step over callbacks and DoStepOver as fallback. Unlike
    /// StepInto, it writes no entry to the step log before starting.
    /// </summary>
    public void StepOver(TStepContext stepContext)
    {
      Logger.Trace($"Start step over on thread {stepContext.ThreadId}");
      foreach (var listener in StepListeners)
      {
        try
        {
          Logger.Trace($"Listen with {listener.GetType()}");
          listener.BeforeStepOver(stepContext);
        }
        catch (Exception e)
        {
          Logger.Error(e, "Failed to call BeforeStepInto");
        }
      }

      foreach (var stepper in ExtraSteppers)
      {
        try
        {
          Logger.Trace($"Try handle step over with {stepper.GetType()}");
          if (!stepper.TryStepOver(stepContext))
            continue;
          StepperLogger?.Log(stepContext.ThreadId, $"Handled step over by {stepper.GetType()}");
          Logger.Trace($"{stepper.GetType()} handled step over");
          return;
        }
        catch (Exception e)
        {
          Logger.Error(e, "Failed to call TryStepInto");
        }
      }

      DoStepOver(stepContext);
    }

    /// <summary>
    /// Same sequence as StepOver, with DoStepOut as the fallback.
    /// </summary>
    public void StepOut(TStepContext stepContext)
    {
      Logger.Trace($"Start step out on thread {stepContext.ThreadId}");
      foreach (var listener in StepListeners)
      {
        try
        {
          Logger.Trace($"Listen with {listener.GetType()}");
          listener.BeforeStepOut(stepContext);
        }
        catch (Exception e)
        {
          Logger.Error(e, "Failed to call BeforeStepInto");
        }
      }

      foreach (var stepper in ExtraSteppers)
      {
        try
        {
          Logger.Trace($"Try handle step out with {stepper.GetType()}");
          if (!stepper.TryStepOut(stepContext))
            continue;
          StepperLogger?.Log(stepContext.ThreadId, $"Handled step out by {stepper.GetType()}");
          Logger.Trace($"{stepper.GetType()} handled step out");
          return;
        }
        catch (Exception e)
        {
          Logger.Error(e, "Failed to call TryStepInto");
        }
      }

      DoStepOut(stepContext);
    }

    protected abstract void DoStepInto(TStepContext stepContext);

    protected abstract void DoStepOver(TStepContext stepContext);

    protected abstract void DoStepOut(TStepContext stepContext);

    /// <summary>
    /// Called when a handler answers StepRangeInto.
    /// </summary>
    protected abstract void TryLeaveIgnoredFrame(TStepContext stepContext);

    /// <summary>
    /// When the target lies before the current index, moves execution back with set next statement.
    /// It then lets listeners see the remaining route and issues a line step through the session.
    /// </summary>
    public void SmartStepInto(SmartStepIntoInfo smartStepIntoInfo)
    {
      var targetIndex = smartStepIntoInfo.TargetIndex;
      var route = smartStepIntoInfo.Route;
      if (targetIndex < 0 || targetIndex >= route.Count)
      {
        throw new ArgumentException("Smart step into target index is invalid");
      }
      var targetStep = route[targetIndex];
      var currentIndex = smartStepIntoInfo.CurrentIndex;

      Logger.Trace($"Start smart step into, route length: {route.Count}, target index: {targetIndex}, current index: {currentIndex}");

      // Only a target with a non-negative offset that lies before the current position triggers
      // set next statement. Otherwise the current index is kept.
      if (targetIndex < currentIndex && targetStep.Offset >= 0)
      {
        Logger.Trace("Do set next statement");
        var ilOffsetAfter = mySession.SetNextStatement((int)targetStep.Offset, false);
        // The new current index is the first route element at or past the offset actually reached,
        // or 0 if there is none. Example: offsets 0x10, 0x20, 0x30 and a reached offset of 0x18
        // give index 1.
        var newElement = route.FirstOrDefault(el => el.Offset >= ilOffsetAfter);
        currentIndex = newElement == null ? 0 : route.IndexOf(newElement);
      }

      foreach (var listener in StepListeners)
      {
        try
        {
          // Listeners get only the part of the route from the current index to its end, that is
          // route.Count - currentIndex elements.
          listener.BeforeSmartStepInto(smartStepIntoInfo.GetSubInfo(currentIndex, route.Count - currentIndex));
        }
        catch (Exception e)
        {
          Logger.Error(e, "Failed to call BeforeSmartStepInto");
        }
      }
      // The line step is issued after every listener was notified, even if some threw.
      mySession.StepLine();
    }

    /// <summary>
    /// Fans the break out to every listener. A listener that throws is logged and the rest still
    /// run.
    /// </summary>
    public void OnDebuggerBreak()
    {
      foreach (var listener in StepListeners)
      {
        try
        {
          Logger.Trace($"{listener.GetType()}.OnDebuggerBreak");
          listener.OnDebuggerBreak();
        }
        catch (Exception e)
        {
          Logger.Error(e, "Failed to call OnDebuggerBreak");
        }
      }
    }
  }
}
