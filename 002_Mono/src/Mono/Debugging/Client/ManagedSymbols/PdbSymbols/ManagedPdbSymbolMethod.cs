/*
 * Adapts a PDB DebugMethod to IManagedSymbolMethod. The token and kickoff method come straight
 * from metadata tokens. Documents, sequence points and the root local scope are wrapped on first
 * access and cached. State machine data passes through unchanged.
 */
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Metadata.Debug;
using JetBrains.Metadata.Reader.Impl.CustomDebugInformation;
using JetBrains.Util;

namespace Mono.Debugging.Client.ManagedSymbols.PdbSymbols
{
  public class ManagedPdbSymbolMethod : IManagedSymbolMethod
  {
    private readonly IManagedPdbSymbolReaderInternal myInternalReader;
    private readonly DebugMethod myMethod;
    private IManagedSymbolDocument[] myDocuments;

    private IManagedSequencePoint[] mySequencePoints;
    private IManagedLocalScope myLocalScope;

    public ManagedPdbSymbolMethod([NotNull] DebugMethod method, [NotNull] IManagedPdbSymbolReaderInternal internalReader)
    {
      myMethod = method;
      myInternalReader = internalReader;
    }

    public uint Token => myMethod.Token.Value;

    /// <summary>
    /// Null when the debug data names no kickoff method.
    /// </summary>
    public uint? KickoffMethod => myMethod.KickoffMethod?.Value;

    public IManagedSymbolDocument[] Documents
    {
      get
      {
        if (myDocuments != null)
          return myDocuments;
        // SelectNotNull drops indices the reader can't resolve, so the array can be shorter than
        // the index list. With ManagedPdbSymbolReader, indices whose document TryGetDocument could
        // not load during BuildReader are dropped this way.
        myDocuments = myMethod.SequencePointsDocumentIndices.SelectNotNull(index => myInternalReader.GetDocument(index)).ToArray();
        return myDocuments;
      }
    }

    /// <summary>
    /// Each sequence point wrapper receives the same reader as this method.
    /// </summary>
    public IManagedSequencePoint[] SequencePoints =>
      mySequencePoints ?? (mySequencePoints = myMethod.SequencePoints.Select(x => (IManagedSequencePoint) new ManagedPdbSequencePoint(x, myInternalReader)).ToArray());

    /// <summary>
    /// The root scope and every scope reached from it share this method's reader.
    /// </summary>
    public IManagedLocalScope RootScope => myLocalScope ?? (myLocalScope = new ManagedPdbLocalScope(myMethod.RootScope, myInternalReader));

    public StateMachineHoistedLocalScopesData StateMachineHoistedLocalScopes => myMethod.StateMachineHoistedLocalScopes;

    public AsyncMethodSteppingInformationData AsyncMethodSteppingInformation => myMethod.AsyncMethodSteppingInformation;
  }
}
