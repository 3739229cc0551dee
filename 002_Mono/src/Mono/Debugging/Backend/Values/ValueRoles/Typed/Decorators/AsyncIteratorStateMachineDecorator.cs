/*
 * Extends the async state machine decorator for async iterators with access to the
 * compiler-generated promise field. Returns null when the field is absent.
 */
using JetBrains.Annotations;
using Mono.Debugging.Backend.Values.ValueReferences;

namespace Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators;

public class AsyncIteratorStateMachineDecorator<TValue> : AsyncStateMachineDecorator<TValue>
  where TValue : class
{
  public AsyncIteratorStateMachineDecorator([NotNull] IObjectValueRole<TValue> valueRole)
    : base(valueRole)
  {
  }

  public ManualResetValueTaskSourceCoreDecorator<TValue> GetPromiseOfValueOrEnd()
  {
    return this.GetInstanceFieldReference("<>v__promiseOfValueOrEnd", false)?.AsManualResetValueTaskSourceCore(CreationOptions);
  }
}
