/*
 * Converts between backend types and metadata types in a context. By annotation, the metadata
 * result may be null and the backend result never is.
 */
using JetBrains.Annotations;

namespace Mono.Debugging.Evaluation.Metadata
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
