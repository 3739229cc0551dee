/*
 * Builds one sequence point out of several. It starts as a copy of a single ExtendedSequencePoint,
 * and MergeSequencePoint widens it with later points from the same document while collecting their
 * IL instructions. The span, offset and hidden flag live in mutable fields that the overridden
 * properties read. The instruction list is re-sorted by instruction offset after every addition.
 * SequencePointMerger creates and merges these.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;
using JetBrains.Metadata.IL;

namespace Mono.Debugging.Client.ManagedSymbols
{
  public class CompositeSequencePoint : ManagedSequencePoint
  {
    private int myStartLine;
    private int myEndLine;
    private int myStartColumn;
    private int myEndColumn;
    private int myOffset;
    private bool myIsHidden;
    private IManagedSymbolDocument myDocument;

    public override int StartLine => myStartLine;
    public override int EndLine => myEndLine;
    public override int StartColumn => myStartColumn;
    public override int EndColumn => myEndColumn;
    public override int Offset => myOffset;
    public override bool IsHidden => myIsHidden;
    public override IManagedSymbolDocument Document => myDocument;

    [NotNull]
    [ItemNotNull]
    public IReadOnlyList<ExtendedInstruction> Instructions => myInstructions;

    [NotNull]
    [ItemNotNull]
    private readonly List<ExtendedInstruction> myInstructions = new List<ExtendedInstruction>();

    public CompositeSequencePoint(ExtendedSequencePoint sequencePoint)
    {
      Copy(sequencePoint);
    }

    public void MergeSequencePoint(ExtendedSequencePoint sequencePoint)
    {
      // A hidden incoming point adds nothing: its span, offset and instructions are all ignored.
      if (sequencePoint.SequencePoint.IsHidden)
      {
        return;
      }

      if (Document.URL != sequencePoint.SequencePoint.Document.URL)
      {
        throw new InvalidOperationException($"Could not merge sequencePoint with URL {sequencePoint.SequencePoint.Document.URL} to sequencePoint with URL {Document.URL}");
      }

      if (IsHidden)
      {
        // A hidden composite is overwritten by the first visible point, but Copy appends to the
        // instruction list rather than replacing it.
        Copy(sequencePoint);
      }
      else
      {
        // Lines and columns are widened separately; 3:5–3:20 merged with 4:2–4:8 gives 3:2–4:20.
        myStartLine = Math.Min(sequencePoint.SequencePoint.StartLine, myStartLine);
        myStartColumn = Math.Min(sequencePoint.SequencePoint.StartColumn, StartColumn);
        myEndLine = Math.Max(sequencePoint.SequencePoint.EndLine, EndLine);
        myEndColumn = Math.Max(sequencePoint.SequencePoint.EndColumn, EndColumn);
        AddInstructions(sequencePoint.Instructions);
      }
      
      // The lowest offset seen is kept, even when Copy has just replaced a hidden composite with a
      // point at a higher offset.
      myOffset = Math.Min(sequencePoint.SequencePoint.Offset, Offset);
    }

    private void Copy([NotNull] ExtendedSequencePoint sequencePoint)
    {
      myStartLine = sequencePoint.SequencePoint.StartLine;
      myEndLine = sequencePoint.SequencePoint.EndLine;
      myStartColumn = sequencePoint.SequencePoint.StartColumn;
      myEndColumn = sequencePoint.SequencePoint.EndColumn;
      myOffset = sequencePoint.SequencePoint.Offset;
      myIsHidden = sequencePoint.SequencePoint.IsHidden;
      myDocument = sequencePoint.SequencePoint.Document;
      AddInstructions(sequencePoint.Instructions);
    }

    private void AddInstructions([NotNull] [ItemNotNull] IEnumerable<ExtendedInstruction> instructions)
    {
      myInstructions.AddRange(instructions);
      myInstructions.Sort((first, second) => first.Instruction.Offset.CompareTo(second.Instruction.Offset));
    }
  }
}
