using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueReferences;
using MetadataLite.API;

namespace Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators;

/// <summary>
/// Wraps a compiler-generated async state machine. Field names depend on the compiler: C#, VB (type
/// names starting with VB$) or F# resumable code.
/// </summary>
public class AsyncStateMachineDecorator<TValue> : 
  ObjectValueRoleDecorator<TValue>,
  IAsyncStateMachineDecorator
  where TValue : class
{
  private readonly bool myIsVB;

  public AsyncStateMachineDecorator([NotNull] IObjectValueRole<TValue> valueRole)
    : base(valueRole)
  {
    // Computed once per wrapper from the short type name, and ordinal so culture cannot change the
    // match.
    this.myIsVB = valueRole.Type.ShortName.StartsWith("VB$", StringComparison.Ordinal);
  }

  [CanBeNull]
  public IAsyncTaskMethodBuilder<TValue> GetBuilder()
  {
    (IObjectValueRole<TValue> owner, string builderName) = this.GetBuilderFieldOwnerAndName();
    // Null when the owner or the field is missing, or when the builder is not of a recognised
    // type.
    return (owner != null ? IObjectValueRoleEx.GetInstanceFieldReference<TValue>(owner, builderName, false) : (IFieldValueReference<TValue>) null)?.AsTypedObject<IAsyncTaskMethodBuilder<TValue>, TValue>(this.CreationOptions);
  }

  private (IObjectValueRole<TValue> Owner, string BuilderName) GetBuilderFieldOwnerAndName()
  {
    // F# resumable state machines keep their builder inside the Data field. Both the @ in the type
    // name and an FSharp.Core IResumableStateMachine`1 interface are required.
    if (this.Type.Name.Contains("@"))
    {
      if (this.Type.ImplementedInterfaces.Any(type =>
      {
        return type is { ShortName: "IResumableStateMachine`1" } && 
               type.Assembly is { Name: "FSharp.Core" };
      }))
      {
        IFieldValueReference<TValue> dataReference = IObjectValueRoleEx.GetInstanceFieldReference<TValue>((IObjectValueRole<TValue>) this, "Data", false);
        // Owner is null when Data is missing. GetBuilder then returns null and does not fall back
        // to the C# field names.
        IObjectValueRole<TValue> owner = dataReference == null ? (IObjectValueRole<TValue>) null : ValueReferenceEx.GetExactPrimaryRoleSafe<TValue, IObjectValueRole<TValue>>(dataReference, this.CreationOptions);
        return (owner, "MethodBuilder");
      }
    }
    string builderName = !this.myIsVB ? "<>t__builder" : "$Builder";
    return (this, builderName);
  }

  public long Id => this.UniqueId;

  public int GetState()
  {
    string name = !this.myIsVB ? "<>1__state" : "$State";
    // A missing field or a non-primitive value is read as state -1.
    object obj = IObjectValueRoleEx.GetInstanceFieldReference<TValue>((IObjectValueRole<TValue>) this, name, true)?.AsPrimitive(this.CreationOptions)?.GetPrimitive();
    if (obj == null)
      obj = (object) -1;
    return Convert.ToInt32(obj);
  }

  [CanBeNull]
  public IMetadataMethodLite GetMoveNextMethod()
  {
    // Takes the first method named MoveNext, or null if there is none.
    return this.Type.GetMethods().FirstOrDefault<IMetadataMethodLite>((Func<IMetadataMethodLite, bool>) (x => x.Name == "MoveNext"));
  }

  [DebuggerSessionComponent]
  private class DecoratorCreator : IObjectValueRoleDecoratorCreator<TValue>
  {
    public IObjectValueRole<TValue> Create(IObjectValueRole<TValue> valueRole)
    {
      IMetadataTypeLite type = valueRole.Type;
      // Declines types that are not compiler generated, even when they implement
      // IAsyncStateMachine.
      if (!type.IsHereditaryCompilerGenerated())
        return (IObjectValueRole<TValue>) null;
      return !AsyncStateMachineDecorator<TValue>.DecoratorCreator.IsAsyncIterator(type) ? (IObjectValueRole<TValue>) new AsyncStateMachineDecorator<TValue>(valueRole) : (IObjectValueRole<TValue>) new AsyncIteratorStateMachineDecorator<TValue>(valueRole);
    }

    public IEnumerable<Relation> GetRelations()
    {
      return (IEnumerable<Relation>) new Relation[1]
      {
        Relation.Implements("System.Runtime.CompilerServices.IAsyncStateMachine")
      };
    }

    private static bool IsAsyncIterator(IMetadataTypeLite type)
    {
      // Async iterators implement IAsyncEnumerator`1. They get the iterator decorator so their
      // promise field can be read.
      return type.ImplementedInterfaces.Any<IMetadataTypeLite>((Func<IMetadataTypeLite, bool>) (x => x.GetGenericTypeDefinition().FullName == "System.Collections.Generic.IAsyncEnumerator`1"));
    }
  }
}
