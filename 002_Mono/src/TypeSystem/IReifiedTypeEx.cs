/*
 * Extension helpers on reified types: find one static field or property reference by exact,
 * case-sensitive name, and fetch a type's type-object value only for the effect of obtaining it.
 */
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using JetBrains.Util;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using MetadataLite.API;
using Mono.Debugging.Client.CallStacks;

namespace TypeSystem
{
  public static class IReifiedTypeEx
  {
    [CanBeNull]
    public static IValueReference GetStaticFieldReference(
      this IReifiedType type, IStackFrame frame, string name)
    {
      // Takes the first matching static field and returns null when no field matches.
      return type.GetStaticFields(frame, field => field.Name == name).FirstOrDefault();
    }

    [CanBeNull]
    public static IValueReference GetStaticPropertyReference(
      this IReifiedType type, IStackFrame frame, string name)
    {
      return type.GetStaticProperties(frame, property => property.Name == name).FirstOrDefault();
    }

    public static void WarmUpType<TValue>(this IReifiedType<TValue> type, IStackFrame frame, IValueFetchOptions options)
    {
      // The returned value is discarded.
      type.GetTypeObjectValue(frame, options);
    }
  }
}
