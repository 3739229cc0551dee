/*
 * Supplies this, locals and arguments for async frames by reading them from state machine objects
 * rather than from the physical frame's own slots. Each value method first checks that the frame
 * is an AsyncStackFrame, then hands the matching object to HoistedValuesExtractor, which turns
 * hoisted fields into value references. Any other frame kind yields null or an empty collection,
 * and the base class converts the references into displayable values.
 */
using System.Collections.Generic;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.Render;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation;
using JetBrains.Util;

namespace Mono.Debugging.Backend.CallStacks.Async
{
  /// <summary>
  /// Extensible base for all asynchronous stack frame values.
  /// </summary>
  /// <typeparam name="TFrame"></typeparam>
  /// <typeparam name="TContext"></typeparam>
  /// <typeparam name="TValue"></typeparam>
  public abstract class AsyncFrameValuesProvider<TFrame, TContext, TValue>
    : StackFrameValuesProviderBase<TFrame, TContext, TValue>
    where TContext : EvaluationContext
    where TValue : class
  {
    protected AsyncFrameValuesProvider(ILogger logger)
      : base(logger)
    {
    }

    /// <summary>
    /// Claims only frames built as AsyncStackFrame, leaving plain physical frames to other
    /// providers.
    /// </summary>
    public override bool IsApplicable(IStackFrame<TFrame> frame)
    {
      return frame is AsyncStackFrame<TFrame>;
    }

    protected override IValueReference<TValue> GetThisReference(IStackFrame<TFrame> frame, IPresentationOptions options)
    {
      // Unlike locals and arguments, this is read through the physical adapter's receiver rather
      // than through the chained state machine holder.
      var asyncStackFrame = frame as AsyncStackFrame<TFrame>;
      return asyncStackFrame == null
        ? null
        : HoistedValuesExtractor.GetHoistedThisReference(((IFramePhysicalAdapter<TValue>) asyncStackFrame.PhysicalAdapter).GetThis(), options);
    }

    public override IEnumerable<IValueReference<TValue>> GetLocalVariablesReferences(IStackFrame<TFrame> frame, IPresentationOptions options)
    {
      // Locals are the hoisted fields of the state machine this frame holds; the cast assumes that
      // state machine is a TValue reference.
      var asyncStackFrame = frame as AsyncStackFrame<TFrame>;
      return asyncStackFrame == null
        ? EmptyList<IValueReference<TValue>>.Collection
        : HoistedValuesExtractor.GetHoistedVariables((IValueReference<TValue>) asyncStackFrame.AsyncStateMachineHolder.StateMachine, options);
    }

    public override IEnumerable<IValueReference<TValue>> GetArgumentReferences(IStackFrame<TFrame> frame, IValueFetchOptions options)
    {
      var asyncStackFrame = frame as AsyncStackFrame<TFrame>;
      return asyncStackFrame == null
        ? EmptyList<IValueReference<TValue>>.Collection
        : HoistedValuesExtractor.GetHoistedArguments((IValueReference<TValue>) asyncStackFrame.AsyncStateMachineHolder.StateMachine, options);
    }
  }
}
