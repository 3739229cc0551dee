/*
 * Adapts one backend's evaluation context, types and values to the evaluator. It covers type
 * lookup and naming, reified types, value creation, empty arrays, Roslyn metadata references and
 * imported extension namespaces. It also gives access to the session, the runtime invocator, the
 * method resolver and the logger. TContext must derive from EvaluationContext, and TType and
 * TValue must be reference types.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Util;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Evaluation.RuntimeInvocation;
using Mono.Debugging.Evaluation.TypeSystem;

namespace Mono.Debugging.Evaluation
{
  public interface IObjectValueAdaptor<TContext, TType, TValue>
    where TContext: EvaluationContext
    where TType : class
    where TValue: class
  {
    /// <summary>
    /// Type system
    /// </summary>
    string GetDisplayTypeName(TContext ctx, string typeName);
    /// <summary>
    /// Answers from the type alone, without a context, unlike most lookups here.
    /// </summary>
    bool IsValueType(TType type);
    TType GetValueType(TContext ctx, TValue val);
    string GetTypeName(TContext ctx, TType type);
    IReifiedType<TValue> GetReifiedType(TType type);
    /// <summary>
    /// Maps back from a reified type; GetReifiedType goes the other way.
    /// </summary>
    TType GetType(IReifiedType reifiedType);
    TType GetType(TContext ctx, string name);
    /// <summary>
    /// Resolves a type by name and then applies the given type arguments.
    /// </summary>
    TType GetType(TContext ctx, string name, TType[] typeArgs);
    string GetValueTypeName(TContext ctx, TValue val);
    TValue CreateTypeObject(TContext ctx, TType type);
    bool ForceLoadType(TContext ctx, TType type);

    /// <summary>
    /// Empty (dummy) instances
    /// </summary>
    TType[] EmptyTypeArray { get; }
    TValue[] EmptyValueArray { get; }

    /// <summary>
    /// Constructors
    /// </summary>
    TValue CreateValue(TContext ctx, object value);
    /// <summary>
    /// Builds a value of the given type from argument values, which are passed as params.
    /// </summary>
    TValue CreateValue(TContext ctx, TType type, params TValue[] args);
    VoidValueRole CreateVoidRole(TContext ctx);
    TValue CreateArray(TContext ctx, TType type, TValue[] values);
    IReadOnlyList<string> GetImportedExtensionMethodNamespaces(TContext ctx);

    /// <summary>
    /// Annotated so that neither the sequence nor any item in it is null.
    /// </summary>
    [NotNull, ItemNotNull]
    IEnumerable<MetadataReferenceForRoslyn> GetMetadataReferencesForRoslyn(TContext ctx);
    TValue CreateByteArray(TContext ctx, byte[] values);

    /// <summary>
    /// Utils used by debugger
    /// </summary>
    IDebuggerSessionInternal<TContext, TType, TValue> Session { get; }

    /// <summary>
    /// Utils used by evaluator
    /// </summary>
    IRuntimeInvocator<TContext, TType, TValue> Invocator { get; }
    IDebuggerMethodResolver<TContext, TType> MethodResolver { get; }
    [NotNull]
    ILogger Logger { get; }
  }
}
