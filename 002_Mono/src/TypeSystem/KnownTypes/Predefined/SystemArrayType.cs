/*
 * Wraps System.Array in one app domain so that a call to its static CreateInstance, taking an
 * element type and a length, can be built.
 */
using System;
using JetBrains.Metadata.Utils;
using MetadataLite.API;
using MetadataLite.API.Selectors;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using MetadataLite.Services;
using MethodInfo = System.Reflection.MethodInfo;
using BindingFlags = System.Reflection.BindingFlags;

namespace TypeSystem.KnownTypes.Predefined
{
  public class SystemArrayType<TValue> : KnownTypeBase<TValue> where TValue : class
  {
    public SystemArrayType(
      IDomainKnownTypes<TValue> domainTypes) : base("System.Array", domainTypes)
    {
    }

    public Marshallable.ICallable<TValue> CreateInstance(TValue elementType, int length)
    {
      // The element type passes through as a target value, and the host int length is marshalled
      // as a target int through the value factory.
      return Get(MethodSelectors.ArrayCreateInstance__ElementType_Length,
        Marshallable.ValueMarshallers.Value<TValue>(elementType),
        Marshallable.ValueMarshallers.Int<TValue>(DomainTypes.KnownTypes.ValueFactory, length));
    }
  }
}
