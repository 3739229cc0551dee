/*
 * Adapts a PDB SequencePoint to ManagedSequencePoint, passing its span and hidden flag through and
 * reporting IlOffset as Offset. The document is looked up by index through the internal reader on
 * first access and then cached.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Metadata.Debug;

namespace Mono.Debugging.Client.ManagedSymbols.PdbSymbols
{
  public class ManagedPdbSequencePoint : ManagedSequencePoint
  {
    private readonly IManagedSymbolReaderInternal myInternalReader;
    private readonly SequencePoint mySequencePoint;
    private IManagedSymbolDocument myDocument;

    public override int StartLine => mySequencePoint.StartLine;
    public override int EndLine => mySequencePoint.EndLine;
    public override int StartColumn => mySequencePoint.StartColumn;
    public override int EndColumn => mySequencePoint.EndColumn;
    public override int Offset => mySequencePoint.IlOffset;
    public override bool IsHidden => mySequencePoint.IsHidden;

    public override IManagedSymbolDocument Document
    {
      get
      {
        if (myDocument != null)
          return myDocument;
        
        var foundDocument = myInternalReader.GetDocument(mySequencePoint.DocumentIndex);
        // A missing document throws KeyNotFoundException, and because nothing is cached in that
        // case, the lookup runs again on the next access.
        if (foundDocument == null)
          throw new KeyNotFoundException("Failed to TryGetDocument for mySequencePoint.SourceIndex");

        return myDocument = foundDocument;
      }
    }

    public ManagedPdbSequencePoint([NotNull] SequencePoint sequencePoint, [NotNull] IManagedSymbolReaderInternal internalReader)
    {
      mySequencePoint = sequencePoint;
      myInternalReader = internalReader;
    }
  }
}
