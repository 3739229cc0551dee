/*
 * Creates value references for the evaluator: one for a 'this' object through an object-value
 * adaptor, and one for a field of an owner object and type, with an optional display name and
 * parent node.
 */
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;

using Mono.Debugging.Client;

namespace Mono.Debugging.Evaluation
{
  public interface IValueReferenceFactory<TContext, TType, TValue, in TMetaField>
    where TContext : EvaluationContext
    where TType : class
    where TValue : class
  {
    ValueReference<TContext, TType, TValue> CreateThisReference(IObjectValueAdaptor<TContext, TType, TValue> adapter,
      TContext context, TValue thisObject);
    
    /// <summary>
    /// The name and parent parameters default to null, so callers may pass only the context, field,
    /// owner object, owner type and flags.
    /// </summary>
    ValueReference<TContext, TType, TValue> CreateFieldReference(
      TContext context,
      TMetaField field,
      TValue ownerObject,
      TType ownerType,
      ObjectValueFlags flags,
      [CanBeNull] [SuppressMessage("ReSharper", "NotNullMemberIsNotInitialized")]
      string name = default(string),
      [CanBeNull]
      [SuppressMessage("ReSharper", "NotNullMemberIsNotInitialized")]
      Mono.Debugging.Backend.IDebuggerHierarchicalObject parent = null);

    ValueReference<TContext, TType, TValue>[] EmptyReferenceArray { get; }
  }
}
