/*
 * Decorates compiler-generated async state machines to expose their method builder, current state,
 * MoveNext method and id. Field names depend on the producing language. A VB$ type-name prefix
 * selects the VB names, and F# resumable state machines keep the builder inside a Data field.
 * Otherwise the C# compiler names are used. The creator declines types that are not
 * compiler-generated, and it picks the iterator subclass for types implementing
 * IAsyncEnumerator`1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueReferences;
using MetadataLite.API;

namespace Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators;

public class AsyncStateMachineDecorator<TValue> : 
  ObjectValueRoleDecorator<TValue>,
  IAsyncStateMachineDecorator
  where TValue : class
{
  private readonly bool myIsVB;

  public AsyncStateMachineDecorator([NotNull] IObjectValueRole<TValue> valueRole)
    : base(valueRole)
  {
    // Computed once per decorator with an ordinal comparison. It selects between VB and C# field
    // names in both GetBuilderFieldOwnerAndName and GetState.
    myIsVB = valueRole.Type.ShortName.StartsWith("VB$", StringComparison.Ordinal);
  }

  [CanBeNull]
  public IAsyncTaskMethodBuilder<TValue> GetBuilder()
  {
    (IObjectValueRole<TValue> owner, string builderName) = GetBuilderFieldOwnerAndName();
    // Yields null if the owner could not be resolved, the field is missing or the field is not a
    // builder.
    return owner?.GetInstanceFieldReference(builderName, false)?.AsTypedObject<IAsyncTaskMethodBuilder<TValue>, TValue>(CreationOptions);
  }

  private (IObjectValueRole<TValue> Owner, string BuilderName) GetBuilderFieldOwnerAndName()
  {
    // F# resumable state machines qualify only if the type name contains "@" and the type
    // implements IResumableStateMachine`1 from the FSharp.Core assembly. A type with "@" that
    // fails the interface check falls through to the C#/VB names.
    if (Type.Name.Contains("@"))
    {
      if (Type.ImplementedInterfaces.Any(type =>
      {
        return type is { ShortName: "IResumableStateMachine`1" } && 
               type.Assembly is { Name: "FSharp.Core" };
      }))
      {
        IFieldValueReference<TValue> dataReference = this.GetInstanceFieldReference("Data", false);
        // If Data is missing, owner is null and GetBuilder returns null.
        IObjectValueRole<TValue> owner = dataReference?.GetExactPrimaryRoleSafe<TValue, IObjectValueRole<TValue>>(CreationOptions);
        return (owner, "MethodBuilder");
      }
    }
    string builderName = !myIsVB ? "<>t__builder" : "$Builder";
    return (this, builderName);
  }

  public long Id => UniqueId;

  public int GetState()
  {
    string name = !myIsVB ? "<>1__state" : "$State";
    // Falls back to -1 when the state field is missing or not a primitive. For example, a type
    // with no <>1__state field reports state -1.
    object state = this.GetInstanceFieldReference(name, true)?.AsPrimitive(CreationOptions)?.GetPrimitive() ?? -1;
    return Convert.ToInt32(state);
  }

  [CanBeNull]
  public IMetadataMethodLite GetMoveNextMethod()
  {
    // Returns the first method named MoveNext, or null if there is none.
    return Type.GetMethods().FirstOrDefault(x => x.Name == "MoveNext");
  }

  [DebuggerSessionComponent]
  private class DecoratorCreator : IObjectValueRoleDecoratorCreator<TValue>
  {
    public IObjectValueRole<TValue> Create(IObjectValueRole<TValue> valueRole)
    {
      IMetadataTypeLite type = valueRole.Type;
      // Returning null makes the factory keep the undecorated role.
      if (!type.IsHereditaryCompilerGenerated())
        return null;
      return !IsAsyncIterator(type) ? new AsyncStateMachineDecorator<TValue>(valueRole) : new AsyncIteratorStateMachineDecorator<TValue>(valueRole);
    }

    public IEnumerable<Relation> GetRelations()
    {
      return new[]
      {
        Relation.Implements("System.Runtime.CompilerServices.IAsyncStateMachine")
      };
    }

    private static bool IsAsyncIterator(IMetadataTypeLite type)
    {
      // Compares generic definitions, so any closed IAsyncEnumerator<T> counts.
      return type.ImplementedInterfaces.Any(x => x.GetGenericTypeDefinition().FullName == "System.Collections.Generic.IAsyncEnumerator`1");
    }
  }
}
