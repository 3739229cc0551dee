/*
 * Base class for debugger roles that present an object value as its instance fields and
 * properties. It can call methods on the value and describe the value's children. Each role wraps
 * one value reference and its reified type. Field, property and child references are all built
 * from that reference and the role factory, so they resolve against the same underlying value.
 * Metadata queries run lazily, when the returned sequences are enumerated. Subclasses supply the
 * base-type role, direct field access and the unique id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation;
using MetadataLite.API;
using MetadataLite.Services;
using TypeSystem;

namespace Mono.Debugging.Backend.Values.ValueRoles;

public abstract class ObjectValueRoleBase<TValue> : 
  IObjectValueRole<TValue>,
  IMutableToObjectValueRole<TValue>,
  IMutableToObjectValueRole,
  IChildReferencesEnumerator<TValue>
  where TValue : class
{
  [Obsolete("Please pass IValueFetchOptions to the method explicitly. Using CreationOptions may break NSE scenarios.", false)]
  public IValueFetchOptions CreationOptions { get; }

  IObjectValueRole IObjectValueRole.Base
  {
    // The explicit cast lets the typed Base satisfy the non-generic interface.
    get => (IObjectValueRole) Base;
  }

  /// <summary>
  /// Metadata type taken from the reified type. It drives both field and property enumeration and
  /// the method-call target type.
  /// </summary>
  public IMetadataTypeLite Type => ReifiedType.MetadataType;

  public IReifiedType ReifiedType { get; }

  protected IValueRoleFactory<TValue> RoleFactory { get; }

  public IMetadataLiteInvocator<TValue> Invocator { get; }

  public IValueReference<TValue> ValueReference { get; }

  public abstract IObjectValueRole<TValue> Base { get; }

  protected ObjectValueRoleBase(
    IValueReference<TValue> valueReference,
    IReifiedType reifiedType,
    IValueFetchOptions creationOptions,
    IMetadataLiteInvocator<TValue> invocator,
    IValueRoleFactory<TValue> valueRoleFactory)
  {
    ReifiedType = reifiedType;
    RoleFactory = valueRoleFactory;
    Invocator = invocator;
    CreationOptions = creationOptions;
    ValueReference = valueReference;
  }

  public TValue CallInstanceMethod(IValueFetchOptions options, IMetadataMethodLite method, params TValue[] arguments)
  {
    // Invokes the method immediately in the frame the value came from. It passes no generic type
    // arguments and passes the value itself, fetched with the given options, as the instance.
    return Invocator.CallMethod(ValueReference.OriginatingFrame, options, Type, method, Array.Empty<IMetadataTypeLite>(), ValueReference.GetValue(options), arguments);
  }

  public InstanceMethodInvocationResultReference<TValue> GetInstanceMethodInvocationReference(
    IMetadataMethodLite method,
    params IValueReference<TValue>[] arguments)
  {
    // Takes value references rather than fetched values, in contrast to CallInstanceMethod.
    return new InstanceMethodInvocationResultReference<TValue>(RoleFactory, ValueReference, method, arguments);
  }

  public IValueReference GetInstanceMethodInvocationReference(
    IMetadataMethodLite method,
    params IValueReference[] arguments)
  {
    // The LINQ Cast throws InvalidCastException if any argument is not a reference over the same
    // TValue.
    return GetInstanceMethodInvocationReference(method, arguments.Cast<IValueReference<TValue>>().ToArray());
  }

  IEnumerable<IFieldValueReference> IObjectValueRole.GetInstanceFieldReferences()
  {
    return GetInstanceFieldReferences();
  }

  IEnumerable<IFieldValueReference> IObjectValueRole.GetInstanceFieldReferences(
    Func<IMetadataFieldLite, bool> filter)
  {
    return GetInstanceFieldReferences(filter);
  }

  IEnumerable<IPropertyValueReference> IObjectValueRole.GetInstancePropertyReferences()
  {
    return GetInstancePropertyReferences();
  }

  IEnumerable<IPropertyValueReference> IObjectValueRole.GetInstancePropertyReferences(
    Func<IMetadataPropertyLite, bool> filter)
  {
    return GetInstancePropertyReferences(filter);
  }

  public virtual IEnumerable<IValueReference<TValue>> ReadAsArrayBlobOf<T>(
    IValueFetchOptions options,
    int countItemsToRead)
    where T : unmanaged
  {
    // The base returns null, not an empty sequence, so callers get null unless a subclass
    // overrides this.
    return null;
  }

  public IEnumerable<IFieldValueReference<TValue>> GetInstanceFieldReferences()
  {
    return GetInstanceFieldReferences(field => true);
  }

  public IEnumerable<IFieldValueReference<TValue>> GetInstanceFieldReferences(
    Func<IMetadataFieldLite, bool> filter)
  {
    // Static fields are excluded before the filter runs, so the filter never sees them.
    foreach (IMetadataFieldLite field in Type.GetFields().Where(field => !field.IsStatic && filter(field)))
    {
      // Fields whose compiler-generated names encode a primary-constructor parameter get a
      // dedicated reference type. All other fields get a plain instance-field reference.
      if (DotNetCompilerNamingUtil.TryExtractPrimaryCtorFieldName(field.Name, out string _))
        yield return new PrimaryCtorFieldValueReference<TValue>(RoleFactory, ValueReference, field);
      else
        yield return new InstanceFieldValueReference<TValue>(RoleFactory, ValueReference, field);
    }
  }

  public IEnumerable<IPropertyValueReference<TValue>> GetInstancePropertyReferences()
  {
    return GetInstancePropertyReferences(property => true);
  }

  public IEnumerable<IPropertyValueReference<TValue>> GetInstancePropertyReferences(
    Func<IMetadataPropertyLite, bool> filter)
  {
    // A property is kept only if it has a getter and that getter is not static. A property with no
    // getter makes the null-coalesced value true, which is negated to false, so set-only
    // properties are dropped.
    foreach (IMetadataPropertyLite property in Type.GetProperties().Where(property => !(property.Getter?.IsStatic ?? true) && filter(property)))
      yield return new InstancePropertyValueReference<TValue>(ValueReference, property, RoleFactory);
  }

  public IObjectValueRole<TValue> ToObject() => this;

  IEnumerable<IValueReference<TValue>> IChildReferencesEnumerator<TValue>.GetChildReferences()
  {
    // Children come out in a fixed order: all instance fields first, then all instance properties.
    foreach (IFieldValueReference<TValue> childReference in GetInstanceFieldReferences())
      yield return childReference;
    foreach (IPropertyValueReference<TValue> childReference in GetInstancePropertyReferences())
      yield return childReference;
  }
  
  IObjectValueRole IMutableToObjectValueRole.ToObject() => (IObjectValueRole) ToObject();

  public abstract TValue GetFieldValue(IMetadataFieldLite metadataField);

  public abstract void SetFieldValue(IMetadataFieldLite metadataField, TValue newValue);

  public abstract long UniqueId { get; }
}
