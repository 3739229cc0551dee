/*
 * Converts between debugger types and metadata types within an evaluation context; the metadata
 * side may be null.
 */
using JetBrains.Annotations;

namespace Mono.Debugging.Evaluation
{
  public interface IDebuggerMetadataBinder<in TContext, TType, TMetaType> 
    where TContext : EvaluationContext
    where TMetaType : class
  {
    [CanBeNull]
    TMetaType ToMetadataType(TContext context, TType type);

    [NotNull]
    TType ToDebuggerType(TContext context, TMetaType metadataType);
  }
}
