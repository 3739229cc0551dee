/*
 * Common base for a type reified in the debuggee that pairs a metadata type with the services
 * needed to reach its static members and call its static methods. Static fields and properties are
 * exposed as value references created per frame, and static property access goes through the
 * accessor methods via the invocator. Before a static field is read, the type universe is asked to
 * run the class initializer. Subclasses decide how fields are actually read and written. Static
 * method calls always name this type's metadata type as the declaring type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Util;
using MetadataLite.API;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation;
using MetadataLite.Services;

namespace TypeSystem
{
  public abstract class ReifiedTypeBase<TValue> : IReifiedType<TValue>, IDebuggerHierarchyObject where TValue : class
  {
    public abstract IReifiedType Base { get; }

    private readonly IDebuggingHelper<TValue> myDebuggingHelper;

    public IValueServicesFacade<TValue> ValueServices { get; }

    protected IMetadataLiteInvocator<TValue> Invocator { get; }

    public IMetadataTypeLite MetadataType { get; }
    public ITypeUniverse TypeUniverse { get; }

    protected ReifiedTypeBase(
      IMetadataTypeLite metadataType,
      ITypeUniverse typeUniverse,
      IValueServicesFacade<TValue> valueServices,
      IMetadataLiteInvocator<TValue> invocator,
      IDebuggingHelper<TValue> debuggingHelper)
    {
      ValueServices = valueServices;
      Invocator = invocator;
      myDebuggingHelper = debuggingHelper;
      MetadataType = metadataType;
      TypeUniverse = typeUniverse;
    }


    protected internal TValue ReadStaticField(IMetadataFieldLite field, IStackFrame frame, IValueFetchOptions options)
    {
      // Hack. In some circumstances (e.g. generic type args) we may not get
      // a type object since it may be not initialized yet.
      TypeUniverse.RunClassInitializer(this, frame, options);

      // RunClassInitializer returns at once for types already marked initialized, so only the
      // first read of a type does the extra work.
      return DoReadStaticField(field, frame, options);
    }

    protected internal TValue ReadStaticProperty(IMetadataPropertyLite property, IStackFrame frame, IValueFetchOptions options)
    {
      // For a write-only property, a read fails with a value error that names the property.
      var getter = property.Getter ?? throw ValueErrors.ValueError($"Property {property} has no getter");
      return Invocator.CallMethod(frame, options, MetadataType, getter, EmptyArray<IMetadataTypeLite>.Instance, null);
    }

    protected internal void WriteStaticProperty(IMetadataPropertyLite property, TValue value, IStackFrame frame, IValueFetchOptions options)
    {
      // For a read-only property, a write fails with a value error in the same way.
      var setter = property.Setter ?? throw ValueErrors.ValueError($"Property {property} has no setter");
      Invocator.CallMethod(frame, options, MetadataType, setter, EmptyArray<IMetadataTypeLite>.Instance, null, value);
    }

    protected internal abstract TValue DoReadStaticField(IMetadataFieldLite field, IStackFrame frame, IValueFetchOptions options);
    protected internal abstract void WriteStaticField(IMetadataFieldLite field, TValue newValue, IStackFrame originatingFrame, IValueFetchOptions options);

    public TValue CallStaticMethod(IStackFrame frame, IValueFetchOptions options, Func<IMetadataMethodLite, bool> filter,
      params TValue[] arguments)
    {
      // Delegates with no method generic arguments, so the selected method is called exactly as
      // found.
      return CallStaticMethod(frame, options, filter, null, arguments);
    }

    public TValue CallStaticMethod(
      IStackFrame frame, IValueFetchOptions options, Func<IMetadataMethodLite, bool> filter,
      [CanBeNull] IMetadataTypeLite[] methodGenericArguments,
      params TValue[] arguments)
    {
      // Only static methods are considered, and the filter must select exactly one; an overloaded
      // name therefore needs a filter that also checks parameters, or the call throws.
      var methods = MetadataType.GetMethods().Where(method => method.IsStatic && filter(method)).ToList();

      if (methods.Count == 0)
        throw new InvalidOperationException("No methods found");

      if (methods.Count > 1)
        throw new InvalidOperationException("More that one method were selected by the filter");

      var selectedMethod = methods.Single();

      // When generic arguments are given, they close the selected method before the call; null
      // means no closing is done.
      var actualMethod =
        methodGenericArguments == null ? selectedMethod : selectedMethod.MakeGenericMethod(methodGenericArguments);

      return CallStaticMethod(frame, options, actualMethod, arguments);
    }

    public TValue CallStaticMethod(IStackFrame frame, IValueFetchOptions options, IMetadataMethodLite method,
      params TValue[] arguments)
    {
      return Invocator.CallMethod(frame, options, MetadataType, method, null, arguments);
    }

    public TValue GetTypeObjectValue(IStackFrame frame, IValueFetchOptions options)
    {
      // Asks the debugging helper for this metadata type's type object directly, without going
      // through a value reference.
      return myDebuggingHelper.GetTypeObject(frame, MetadataType);
    }

    public IValueReference GetTypeObject(IStackFrame frame)
    {
      // Returns a new reference on each call; TypeUniverseBase.RunClassInitializer reads such a
      // reference to trigger class initialization.
      return new TypeObjectValueReference<TValue>(frame, this, TypeUniverse, ValueServices.RoleFactory);
    }

    /// <summary>
    /// Same construction as GetTypeObject, but typed to TValue so that GetTypeObjectValue can
    /// convert it into a value.
    /// </summary>
    IValueReference<TValue> GetTypeObjectImpl(IStackFrame frame)
    {
      return new TypeObjectValueReference<TValue>(frame, this, TypeUniverse, ValueServices.RoleFactory);
    }

    public IEnumerable<IValueReference> GetStaticFields(IStackFrame frame, Func<IMetadataFieldLite, bool> filter)
    {
      return GetStaticFieldsImpl(frame, filter);
    }

    IEnumerable<IValueReference<TValue>> GetStaticFieldsImpl(IStackFrame frame, Func<IMetadataFieldLite, bool> filter)
    {
      // The query is lazy, so fields are filtered and references built only during enumeration,
      // and again on every enumeration.
      return MetadataType.GetFields().Where(field => field.IsStatic && filter(field))
        .Select(field => new StaticFieldValueReference<TValue>(frame, this, field, ValueServices.RoleFactory));
    }

    public IEnumerable<IValueReference> GetStaticProperties(IStackFrame frame, Func<IMetadataPropertyLite, bool> filter)
    {
      return GetStaticPropertiesImpl(frame, filter);
    }

    public IValue GetTypeObjectValue(IStackFrame frame)
    {
      return GetTypeObjectImpl(frame).ToValue(ValueServices);
    }

    IEnumerable<IValueReference<TValue>> GetStaticPropertiesImpl(IStackFrame frame, Func<IMetadataPropertyLite, bool> filter)
    {
      // A property counts as static when its getter is static, or its setter when there is no
      // getter. A property with neither accessor is dropped because the null-conditional yields
      // null rather than true.
      return MetadataType.GetProperties()
        .Where(property => (property.Getter ?? property.Setter)?.IsStatic == true && filter(property))
        .Select(property => new StaticPropertyValueReference<TValue>(frame, this, property, ValueServices.RoleFactory));
    }

    public IEnumerable<IValue> GetStaticFieldValues(IStackFrame frame, Func<IMetadataFieldLite, bool> filter)
    {
      // Reads the value of each matching static field through the value services.
      return GetStaticFieldsImpl(frame, filter).ToValues(ValueServices);
    }

    public IEnumerable<IValue> GetStaticPropertyValues(IStackFrame frame, Func<IMetadataPropertyLite, bool> filter)
    {
      return GetStaticPropertiesImpl(frame, filter).ToValues(ValueServices);
    }

    /// <summary>
    /// Reified types are roots in the debugger hierarchy, so they report no parent.
    /// </summary>
    public IDebuggerHierarchyObject Parent => null;
  }
}
