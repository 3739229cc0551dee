using System.Collections.Generic;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation;
using JetBrains.Util;

namespace Mono.Debugging.Backend.CallStacks
{
  /// <summary>
  /// Extensible base for all native stack frame values.
  /// </summary>
  /// <typeparam name="TFrame"></typeparam>
  /// <typeparam name="TContext"></typeparam>
  /// <typeparam name="TValue"></typeparam>
  public abstract class NativeFrameValuesProvider<TFrame, TContext, TValue> : StackFrameValuesProviderBase<TFrame, TContext, TValue>
    where TContext : EvaluationContext
    where TValue : class
  {
    protected NativeFrameValuesProvider(ILogger logger)
      : base(logger)
    {
    }

    /// <summary>
    /// Matches any frame whose adapter reports unmanaged code. If the frame is null, the comparison
    /// with true is false, so a null frame is not applicable.
    /// </summary>
    public override bool IsApplicable(IStackFrame<TFrame> frame)
    {
      return !((IStackFrameInternal)frame)?.PhysicalAdapter.IsManaged == true;
    }

    /// <summary>
    /// Native frames always report no "this", no locals and no arguments.
    /// </summary>
    protected override IValueReference<TValue> GetThisReference(IStackFrame<TFrame> frame, IPresentationOptions options)
    {
      // it seems like native mode doesn't have a this notion
      return null;
    }

    public override IEnumerable<IValueReference<TValue>> GetLocalVariablesReferences(IStackFrame<TFrame> frame, IPresentationOptions options)
    {
      // native variables are not supported yet
      yield break;
    }

    public override IEnumerable<IValueReference<TValue>> GetArgumentReferences(IStackFrame<TFrame> frame, IValueFetchOptions options)
    {
      // native variables are not supported yet
      yield break;
    }
  }
}
