// Replacement for JetBrains.Metadata's DebugMethod: the debug record of one method, its sequence
// points, local scopes and state-machine data.
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Reader.Impl.CustomDebugInformation;

namespace JetBrains.Metadata.Debug
{
  public class DebugMethod
  {
    public DebugMethod(MetadataToken token, MetadataToken? kickoffMethod, [NotNull] IReadOnlyList<SequencePoint> sequencePoints,
                       [NotNull] IReadOnlyList<int> sequencePointsDocumentIndices,
                       [CanBeNull] StateMachineHoistedLocalScopesData stateMachineHoistedLocalScopes,
                       [CanBeNull] AsyncMethodSteppingInformationData asyncMethodSteppingInformation)
    {
      Token = token;
      KickoffMethod = kickoffMethod;
      SequencePoints = sequencePoints;
      SequencePointsDocumentIndices = sequencePointsDocumentIndices;
      StateMachineHoistedLocalScopes = stateMachineHoistedLocalScopes;
      AsyncMethodSteppingInformation = asyncMethodSteppingInformation;
    }

    public MetadataToken Token { get; }

    /// <summary>
    /// For the MoveNext of a state machine, the method that starts it.
    /// </summary>
    public MetadataToken? KickoffMethod { get; }

    /// <summary>
    /// Ordered by IL offset.
    /// </summary>
    [NotNull]
    public IReadOnlyList<SequencePoint> SequencePoints { get; }

    /// <summary>
    /// The distinct documents of the sequence points.
    /// </summary>
    [NotNull]
    public IReadOnlyList<int> SequencePointsDocumentIndices { get; }

    /// <summary>
    /// Set once by the reader: the outermost scope, which covers the whole body.
    /// </summary>
    [NotNull]
    public LocalScope RootScope { get; internal set; }

    [CanBeNull]
    public StateMachineHoistedLocalScopesData StateMachineHoistedLocalScopes { get; }

    [CanBeNull]
    public AsyncMethodSteppingInformationData AsyncMethodSteppingInformation { get; }
  }
}
