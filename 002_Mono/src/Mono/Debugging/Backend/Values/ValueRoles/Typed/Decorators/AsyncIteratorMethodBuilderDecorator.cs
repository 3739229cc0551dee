/*
 * Decorates AsyncIteratorMethodBuilder values so that their task can be reached. It first reads an
 * m_task field on the builder itself. If that is absent or not a task, it reads the _methodBuilder
 * field as an inner AsyncTaskMethodBuilder and asks that builder for its task. The nested creator
 * registers the decorator for the builder type by exact generic definition name.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;
using Mono.Debugging.Backend.Values.ValueReferences;

namespace Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators;

public class AsyncIteratorMethodBuilderDecorator<TValue> : 
  ObjectValueRoleDecorator<TValue>,
  IAsyncTaskMethodBuilder<TValue>
  where TValue : class
{
  public AsyncIteratorMethodBuilderDecorator([NotNull] IObjectValueRole<TValue> valueRole)
    : base(valueRole)
  {
  }

  /// <summary>
  /// Returns null only when both builder layouts fail to produce a task.
  /// </summary>
  public TaskDecorator<TValue> GetTask() => GetTaskCore() ?? GetTaskFramework();

  [DebuggerSessionComponent]
  private class DecoratorCreator : IObjectValueRoleDecoratorCreator<TValue>
  {
    public IEnumerable<Relation> GetRelations()
    {
      return new[]
      {
        Relation.Is("System.Runtime.CompilerServices.AsyncIteratorMethodBuilder")
      };
    }

    public IObjectValueRole<TValue> Create(IObjectValueRole<TValue> valueRole)
    {
      return new AsyncIteratorMethodBuilderDecorator<TValue>(valueRole);
    }
  }

  [CanBeNull]
  private TaskDecorator<TValue> GetTaskFramework() => GetInnerBuilder()?.GetTask();

  [CanBeNull]
  private TaskDecorator<TValue> GetTaskCore()
  {
    return this.GetInstanceFieldReference("m_task", false)?.AsTaskSafe(CreationOptions);
  }

  [CanBeNull]
  private AsyncTaskMethodBuilderDecorator<TValue> GetInnerBuilder()
  {
    return this.GetInstanceFieldReference("_methodBuilder", false)?.AsAsyncTaskMethodBuilderSafe(CreationOptions);
  }
}
