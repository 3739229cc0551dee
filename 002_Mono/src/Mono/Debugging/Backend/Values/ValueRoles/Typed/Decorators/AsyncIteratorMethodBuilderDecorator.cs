using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;
using Mono.Debugging.Backend.Values.ValueReferences;

namespace Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators;

/// <summary>
/// Wraps an async iterator builder. The task is read from m_task when present, or else through an
/// inner _methodBuilder.
/// </summary>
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
  /// Both paths may be null, so the result can be null.
  /// </summary>
  public TaskDecorator<TValue> GetTask() => this.GetTaskCore() ?? this.GetTaskFramework();

  [DebuggerSessionComponent]
  private class DecoratorCreator : IObjectValueRoleDecoratorCreator<TValue>
  {
    public IEnumerable<Relation> GetRelations()
    {
      return (IEnumerable<Relation>) new Relation[1]
      {
        Relation.Is("System.Runtime.CompilerServices.AsyncIteratorMethodBuilder")
      };
    }

    public IObjectValueRole<TValue> Create(IObjectValueRole<TValue> valueRole)
    {
      return (IObjectValueRole<TValue>) new AsyncIteratorMethodBuilderDecorator<TValue>(valueRole);
    }
  }

  [CanBeNull]
  private TaskDecorator<TValue> GetTaskFramework() => this.GetInnerBuilder()?.GetTask();

  [CanBeNull]
  private TaskDecorator<TValue> GetTaskCore()
  {
    // A missing m_task field gives null rather than an exception, which lets the inner-builder
    // path run.
    IFieldValueReference<TValue> referenceOrNull = IObjectValueRoleEx.GetInstanceFieldReference<TValue>((IObjectValueRole<TValue>) this, "m_task", false);
    return referenceOrNull == null ? (TaskDecorator<TValue>) null : referenceOrNull.AsTaskSafe(this.CreationOptions);
  }

  [CanBeNull]
  private AsyncTaskMethodBuilderDecorator<TValue> GetInnerBuilder()
  {
    IFieldValueReference<TValue> referenceOrNull = IObjectValueRoleEx.GetInstanceFieldReference<TValue>((IObjectValueRole<TValue>) this, "_methodBuilder", false);
    return referenceOrNull == null ? (AsyncTaskMethodBuilderDecorator<TValue>) null : referenceOrNull.AsAsyncTaskMethodBuilderSafe(this.CreationOptions);
  }
}
