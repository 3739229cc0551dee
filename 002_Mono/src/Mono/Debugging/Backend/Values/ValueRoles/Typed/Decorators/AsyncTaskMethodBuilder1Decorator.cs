using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;
using Mono.Debugging.Backend.Values.ValueReferences;

namespace Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators;

/// <summary>
/// Decorator for AsyncTaskMethodBuilder`1. Its task is read from the m_task field and is null when
/// that field is missing.
/// </summary>
public class AsyncTaskMethodBuilder1Decorator<TValue> : 
  ObjectValueRoleDecorator<TValue>,
  IAsyncTaskMethodBuilder<TValue>
  where TValue : class
{
  public AsyncTaskMethodBuilder1Decorator([NotNull] IObjectValueRole<TValue> valueRole)
    : base(valueRole)
  {
  }

  public TaskDecorator<TValue> GetTask()
  {
    IFieldValueReference<TValue> referenceOrNull = IObjectValueRoleEx.GetInstanceFieldReference<TValue>((IObjectValueRole<TValue>) this, "m_task", false);
    return referenceOrNull == null ? (TaskDecorator<TValue>) null : referenceOrNull.AsTaskSafe(this.CreationOptions);
  }

  [DebuggerSessionComponent]
  private class DecoratorCreator : IObjectValueRoleDecoratorCreator<TValue>
  {
    public IEnumerable<Relation> GetRelations()
    {
      return (IEnumerable<Relation>) new Relation[1]
      {
        Relation.Is("System.Runtime.CompilerServices.AsyncTaskMethodBuilder`1")
      };
    }

    public IObjectValueRole<TValue> Create(IObjectValueRole<TValue> valueRole)
    {
      return (IObjectValueRole<TValue>) new AsyncTaskMethodBuilder1Decorator<TValue>(valueRole);
    }
  }
}
