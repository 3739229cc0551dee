/*
 * Turns step commands into Mono soft-debugger step requests. Each DoStep method and
 * TryLeaveIgnoredFrame calls Step with a depth and filter. Step disables the previous request,
 * creates and enables a new one for the thread, stores it as the active request and resumes the
 * VM. The single active request is shared state: RegisterStepRequest and UnregisterStepRequest
 * swap it, and ActiveStepEventRequest exposes it. Step catches every exception, so failures appear
 * only in debugger output and the log.
 */
using JetBrains.Annotations;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.Steppers;
using Mono.Debugger.Soft;

namespace Mono.Debugging.Soft.Steppers
{
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftStepper : Stepper<ThreadMirror, SoftAfterStepState, SoftStepContext>
  {
    private readonly SoftDebuggerSession mySession;
    /// <summary>
    /// Holds at most one request; each new Step disables and replaces the previous one.
    /// </summary>
    private StepEventRequest myActiveStepEventRequest;

    public SoftStepper(ILogger logger, SoftDebuggerSession session)
      : base(logger, session, MirrorEqualityComparer<ThreadMirror>.Instance)
    {
      mySession = session;
    }

    /// <summary>
    /// ToArray copies the keys, so callers iterate a snapshot rather than the live dictionary.
    /// </summary>
    [NotNull]
    protected virtual ThreadMirror[] GetActiveThreads() => SteppingStates.Keys.ToArray();

    /// <summary>
    /// Null when the context has no sequence-point range; the frame count comes from the session's
    /// active thread, not from the thread argument.
    /// </summary>
    protected override SequencePointState GetSequencePointState(ThreadMirror thread, bool isInto, SoftStepContext stepContext) =>
      stepContext.SequencePointRange is { } sequencePointRange
        ? new SequencePointState(stepContext.MethodToken, sequencePointRange, mySession.ActiveThread.CallStack.FrameCount) : null;

    protected override void OnDeactivateThread(ThreadMirror thread) { }

    protected override void DoStepInto(SoftStepContext stepContext) =>
      Step(StepDepth.Into, stepContext.Size,
        stepContext.StepFilter,
        stepContext.Thread);

    protected override void DoStepOver(SoftStepContext stepContext) =>
      Step(StepDepth.Over, stepContext.Size,
        stepContext.StepFilter,
        stepContext.Thread);

    /// <summary>
    /// Step-out passes StepFilter.None instead of the context filter, though Step can still add
    /// DebuggerNonUserCode when ProjectAssembliesOnly is set.
    /// </summary>
    protected override void DoStepOut(SoftStepContext stepContext) =>
      Step(StepDepth.Out, stepContext.Size,
        StepFilter.None,
        stepContext.Thread);

    /// <summary>
    /// Leaving an ignored frame is done as a step-into with the context's filter.
    /// </summary>
    protected override void TryLeaveIgnoredFrame(SoftStepContext stepContext) =>
      Step(StepDepth.Into, stepContext.Size,
        stepContext.StepFilter,
        stepContext.Thread);

    #region stepping implementation

    [CanBeNull]
    public StepEventRequest ActiveStepEventRequest => myActiveStepEventRequest;

    public void RegisterStepRequest(StepEventRequest stepEventRequest)
    {
      myActiveStepEventRequest = stepEventRequest;
    }

    /// <summary>
    /// Returns the previous request, or null if none, and clears the field, so Step disables each
    /// request at most once.
    /// </summary>
    public StepEventRequest UnregisterStepRequest()
    {
      var value = myActiveStepEventRequest;
      myActiveStepEventRequest = null;
      return value;
    }

    private void Step(StepDepth depth, StepSize size,
      StepFilter stepFilter,
      ThreadMirror currentThread)
    {
      // External source debugging overrides the requested size with the minimum step size.
      if (mySession.Options.EnableExternalSourceDebug)
        size = StepSize.Min;
      try
      {
        // The agent takes one active step request at a time.
        UnregisterStepRequest()?.Disable();
        var step = mySession.VirtualMachine.CreateStepRequest(currentThread);
        step.Depth = depth;
        step.Size = size;
        step.Filter = stepFilter;
        // Only this added flag is dropped by the NotSupportedException fallback below, which
        // restores the original filter.
        if (mySession.Options.ProjectAssembliesOnly)
          step.Filter |= StepFilter.DebuggerNonUserCode;
        var assemblyFilters = mySession.AssemblyFilters;
        // A null or empty filter list leaves AssemblyFilter unset, so no assembly filtering is
        // applied.
        if (assemblyFilters != null && assemblyFilters.Count > 0)
          step.AssemblyFilter = assemblyFilters;
        try
        {
          step.Enabled = true;
        }
        catch (System.NotSupportedException) {
          // Before protocol 2.19 the runtime may reject ProjectAssembliesOnly; the step is then
          // enabled again without it. From 2.19 the error is rethrown.
          if (mySession.VirtualMachine.Version.AtLeast(2,19))
          {
            throw; // Unexpected in 2.19+
          }
          /* ProjectAssembliesOnly is not supported in older protocol versions */
          step.Filter = stepFilter;
          step.Enabled = true;
        }

        RegisterStepRequest(step);

        // The request is registered before resuming, so it is already stored when the VM runs.
        mySession.Resume();
      }
      catch (CommandException e)
      {
        string message;
        // Known error codes get readable text; any other code is reported by its enum name.
        switch (e.ErrorCode)
        {
          case ErrorCode.INVALID_FRAMEID:
            message = "invalid frame id";
            break;
          case ErrorCode.NOT_SUSPENDED:
            message = "VM not suspended";
            break;
          case ErrorCode.ERR_UNLOADED:
            message = "AppDomain has been unloaded";
            break;
          case ErrorCode.NO_SEQ_POINT_AT_IL_OFFSET:
            message = "no sequence point at the specified IL offset";
            break;
          default:
            message = e.ErrorCode.ToString();
            break;
        }
        mySession.OnDebuggerOutput(true, "Step request failed: " + message + ".");
        Logger.Error(e, "Step request failed");
      }
      catch (System.Exception e)
      {
        // Also catches the NotSupportedException rethrown on protocol 2.19 and newer.
        mySession.OnDebuggerOutput(true, "Step request failed: " + e.Message);
        Logger.Error(e, "Step request failed");
      }
    }
    #endregion

  }
}
