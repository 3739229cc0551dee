/*
 * Treats an AsyncStateMachineBox as a task and exposes the state machine stored inside it. The
 * nested creator is constructed with a value factory and passes it to every decorator it creates.
 * It registers for the nested generic box type under AsyncTaskMethodBuilder`1, matched by generic
 * definition name.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;
using Mono.Debugging.Backend.Values.ValueReferences;
using MetadataLite.Services;

namespace Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators;

public class AsyncStateMachineBoxDecorator<TValue> : TaskDecorator<TValue>
  where TValue : class
{
  public AsyncStateMachineBoxDecorator(
    [NotNull] IObjectValueRole<TValue> valueRole,
    IValueFactory<TValue> valueFactory)
    : base(valueRole, valueFactory)
  {
  }

  [CanBeNull]
  public AsyncStateMachineDecorator<TValue> GetStateMachine()
  {
    // The OrThrow lookup means a box without a StateMachine field raises an error instead of
    // yielding null.
    return this.GetInstanceFieldReferenceOrThrow("StateMachine", true).AsStateMachineSafe(CreationOptions);
  }

  [DebuggerSessionComponent]
  private class DecoratorCreator : IObjectValueRoleDecoratorCreator<TValue>
  {
    private readonly IValueFactory<TValue> myValueFactory;

    public DecoratorCreator(IValueFactory<TValue> valueFactory)
    {
      myValueFactory = valueFactory;
    }

    public IEnumerable<Relation> GetRelations()
    {
      return new[]
      {
        Relation.Is("System.Runtime.CompilerServices.AsyncTaskMethodBuilder`1+AsyncStateMachineBox`1")
      };
    }

    public IObjectValueRole<TValue> Create(IObjectValueRole<TValue> valueRole)
    {
      return new AsyncStateMachineBoxDecorator<TValue>(valueRole, myValueFactory);
    }
  }
}
