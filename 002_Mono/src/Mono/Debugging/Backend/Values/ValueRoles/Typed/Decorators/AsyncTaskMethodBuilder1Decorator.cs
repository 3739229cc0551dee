/*
 * Decorates AsyncTaskMethodBuilder`1 values to expose their task, read from the m_task field.
 * Returns null if that field is absent or is not a task. The nested creator registers by exact
 * generic definition name.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;
using Mono.Debugging.Backend.Values.ValueReferences;

namespace Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators;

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
    return this.GetInstanceFieldReference("m_task", false)?.AsTaskSafe(CreationOptions);
  }

  [DebuggerSessionComponent]
  private class DecoratorCreator : IObjectValueRoleDecoratorCreator<TValue>
  {
    public IEnumerable<Relation> GetRelations()
    {
      return new[]
      {
        Relation.Is("System.Runtime.CompilerServices.AsyncTaskMethodBuilder`1")
      };
    }

    public IObjectValueRole<TValue> Create(IObjectValueRole<TValue> valueRole)
    {
      return new AsyncTaskMethodBuilder1Decorator<TValue>(valueRole);
    }
  }
}
