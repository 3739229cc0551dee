using System.Collections.Generic;
using JetBrains.Annotations;

namespace Mono.Debugging.Evaluation
{
  public interface IMetadataObjectAdapter<TContext, TType, TValue>
    where TContext : EvaluationContext
    where TType : class
    where TValue : class
  {
    /// <summary>
    /// True when the current frame runs inside a generated closure or iterator type, where 'this'
    /// and locals are hoisted into fields.
    /// </summary>
    bool InGeneratedClosureOrIteratorType(TContext ctx);

    /// <summary>
    /// Gets the value of the non hoisted 'this'. For instance, in an anonymous delegate
    /// this may return a hoisted reference to 'this', instead of returning it directly.
    /// Or null, if the value can't be obtained.
    /// </summary>
    [CanBeNull]
    TValue GetPhysicalThis(TContext ctx);

    /// <summary>
    /// Reference form of GetPhysicalThis, or null when the value can't be obtained.
    /// </summary>
    [CanBeNull]
    ValueReference<TContext, TType, TValue> GetPhysicalThisReference(TContext context);

    /// <summary>
    /// Looks for the hoisted 'this' field on the given type and value, or null when there is none.
    /// </summary>
    [CanBeNull]
    ValueReference<TContext, TType, TValue> GetHoistedThisReference(TContext cx, TType type, TValue val);

    [CanBeNull]
    ValueReference<TContext, TType, TValue> GetHoistedThisReference(TContext ctx);

    /// <summary>
    /// Locals hoisted into fields of vthis; an adapter may yield nothing.
    /// </summary>
    IEnumerable<ValueReference<TContext, TType, TValue>> GetHoistedLocalVariables(TContext ctx,
      ValueReference<TContext, TType, TValue> vthis);

    [CanBeNull]
    string GetInstantiationNameForBaseType(TContext ctx, TType type, string typeFqnToSearch);
  }
}
