/*
 * Captures where a thread stopped after a soft-debugger step and answers the stepping engine's
 * questions about that stop: whether to step through the method, whether it is hidden or user
 * code, and whether it is a stepper boundary. The constructor stores the step request, call stack
 * and frame. It also reads the sequence-point range of the thread's current top frame through
 * SoftStepperUtils.GetStepProperties. Attribute checks compare the full name of each attribute
 * constructor's declaring type against fixed strings. CreateStepContext builds the context for the
 * next step from the live thread and the stored request's step size.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Steppers;
using Mono.Debugger.Soft;

#nullable enable
namespace Mono.Debugging.Soft.Steppers
{
  public class SoftAfterStepState :
    AfterStepState<ThreadMirror, SoftStepContext>
  {
    /// <summary>
    /// Null when no stack frame was passed to the constructor; IsValid then returns false and the
    /// attribute checks all return false.
    /// </summary>
    [CanBeNull]
    public MethodMirror? Method { get; }

    public SoftDebuggerSession Session { get; }

    [NotNull]
    public ICallStack CallStack { get; }

    public IStackFrame<StackFrame> StackFrame { get; }


    private readonly StepEventRequest myStepEventRequest;
    /// <summary>
    /// Taken at construction, so GetSequencePointState reports the range around the IL offset the
    /// thread had at that moment.
    /// </summary>
    private readonly SequencePointRange? mySequencePointRange;


    public SoftAfterStepState([NotNull] ThreadMirror thread,
      StepEventRequest stepEventRequest,
      [NotNull] ICallStack callStack,
      [CanBeNull] IStackFrame<StackFrame> stackFrame,
      SoftDebuggerSession session)
      : base(session.ThreadsManager.GetThread(thread), session)
    {
      myStepEventRequest = stepEventRequest;
      Session = session;
      Method = stackFrame?.Frame.Method;
      CallStack = callStack;
      StackFrame = stackFrame;
      (_, _, _, var sequencePointRange) =
        SoftStepperUtils.GetStepProperties(thread, session);
      mySequencePointRange = sequencePointRange;
    }

    public override bool HasQueuedCallbacks(ThreadMirror thread) => false;

    public override bool IsValid() =>
      Method != null;

    public override bool ContinueOnStepIn()
    {
      // Gated on agent protocol 2.21 or newer; on older versions this always returns false.
      if (!Session.VirtualMachine.Version.AtLeast(2, 21)) return false;
      if (Method is null) return false;

      var attributes = Method.GetCustomAttributes(false);
      var attrNames = attributes
        .Select(attr => attr.Constructor.DeclaringType.FullName).ToArray();
      var validate = attrNames
        .Any(attrName => attrName == "System.Diagnostics.DebuggerStepperBoundaryAttribute");
      return validate;
    }

    public override bool IsUserCode() =>
      Method != null && Session.IsUserAssembly(Method.DeclaringType.Assembly);

    /// <summary>
    /// Checks the method's own attributes first, then its declaring type's; inherit is false, so
    /// attributes that exist only on base classes do not match.
    /// </summary>
    private static bool MethodOrTypeHasAttribute(
      MethodMirror methodMirror,
      string attributeTypeName)
    {
      var attributes = methodMirror.GetCustomAttributes(inherit: false);
      var attrNames =
        attributes.Select(attr => attr.Constructor.DeclaringType.FullName);
      if (attrNames.Any(attrName => attrName == attributeTypeName))
        return true;

      var typeAttributes =
        methodMirror.DeclaringType.GetCustomAttributes(inherit: false);
      var typeAttrNames = typeAttributes
        .Select(attr => attr.Constructor.DeclaringType.FullName);
      if (typeAttrNames.Any(attrName => attrName == attributeTypeName))
        return true;

      return false;
    }

    /// <summary>
    /// The ProjectAssembliesOnly check comes first, so any non-user method is stepped through
    /// whatever its attributes say. Otherwise DebuggerStepThrough on the method or its type always
    /// counts, but DebuggerNonUserCode counts only when ProjectAssembliesOnly is set.
    /// </summary>
    public override bool IsDebuggerStepThrough()
    {
      if (Method is null) return false;

      if (Session.Options.ProjectAssembliesOnly && !IsUserCode())
        return true;

      return MethodOrTypeHasAttribute(Method, "System.Diagnostics.DebuggerStepThroughAttribute") ||
             (Session.Options.ProjectAssembliesOnly && MethodOrTypeHasAttribute(
               Method, "System.Diagnostics.DebuggerNonUserCodeAttribute"));
    }

    public override bool IsDebuggerHidden()
    {
      if (Method is null) return false;

      // Unlike IsDebuggerStepThrough, only the method's own attributes are checked, not those of
      // its declaring type.
      var attributes = Method.GetCustomAttributes(false);
      var attrNames =
        attributes.Select(attr => attr.Constructor.DeclaringType.FullName);
      return attrNames.Any(attrName => attrName == "System.Diagnostics.DebuggerHiddenAttribute");
    }

    public override long GetThreadId() => Thread.Id;

    /// <summary>
    /// Frames that are not IStackFrame&lt;StackFrame&gt; are skipped, so the sequence can hold
    /// fewer entries than CallStack.Frames.
    /// </summary>
    public override IEnumerable<CallStackElementShortInfo> EnumerateCallStackElements()
    {
      foreach (var frame in CallStack.Frames)
      {
        if (frame is IStackFrame<StackFrame> softFrame)
        {
          yield return new CallStackElementShortInfo(
            (uint) softFrame.Frame.Method.MetadataToken,
            (uint) softFrame.Frame.ILOffset,
            softFrame.Properties.MethodName);
        }
      }
    }

    public override bool IsStepOut() => myStepEventRequest.Depth == StepDepth.Out;
    public override bool IsStepIn() => myStepEventRequest.Depth == StepDepth.Into;

    public override SoftStepContext CreateStepContext() =>
      SoftStepContext.CreateStepContext(Thread.Thread, myStepEventRequest.Size, Session);

    public override string ToString() =>
      $"Thread id: {Thread.Id}, Depth: {myStepEventRequest.Depth}, Method: {Method?.FullName}";

    public override string GetMethodPositionPresentation()
    {
      var methodMirror = Method;
      if (methodMirror != null)
      {
        // The IL offset shows as -1 when no frame was given.
        return $"{methodMirror}, {StackFrame?.Frame.ILOffset ?? -1}";
      }

      return "<unknown>";
    }

    /// <summary>
    /// Null when either the method or the captured range is missing.
    /// </summary>
    public override SequencePointState? GetSequencePointState()
    {
      if (Method != null && mySequencePointRange is { } sequencePointRange)
      {
        return new SequencePointState((uint) Method.MetadataToken,
          sequencePointRange, CallStackFrameCount);
      }

      return null;
    }

    /// <summary>
    /// Counts the frames of the session's active thread, not necessarily of this state's Thread.
    /// </summary>
    public override int CallStackFrameCount => Session.ActiveThread.CallStack.FrameCount;
  }
}
