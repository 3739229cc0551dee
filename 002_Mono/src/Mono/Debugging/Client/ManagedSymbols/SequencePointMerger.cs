/*
 * Folds a list of extended sequence points into composite points in one forward pass. Each
 * composite starts at the current index and absorbs the following points while their first
 * instruction is redirected to a different offset. The first point that is not redirected starts
 * the next composite. For A, B and C where only B is redirected, the result is A+B and C.
 * myCurrentIndex is the shared cursor, so each Merge call uses a fresh instance.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;

namespace Mono.Debugging.Client.ManagedSymbols
{
  public class SequencePointMerger
  {
    [NotNull]
    [ItemNotNull]
    private readonly IReadOnlyList<ExtendedSequencePoint> myExtendedSequencePoints;

    private int myCurrentIndex;

    private SequencePointMerger([NotNull] [ItemNotNull] IReadOnlyList<ExtendedSequencePoint> extendedSequencePoints)
    {
      myExtendedSequencePoints = extendedSequencePoints;
      myCurrentIndex = 0;
    }

    [NotNull]
    [ItemNotNull]
    public static IReadOnlyList<IManagedSequencePoint> Merge([NotNull] [ItemNotNull] IReadOnlyList<ExtendedSequencePoint> extendedSequencePoints)
    {
      return new SequencePointMerger(extendedSequencePoints).Merge();
    }

    [NotNull]
    [ItemNotNull]
    private IReadOnlyList<IManagedSequencePoint> Merge()
    {
      var sequencePoints = new List<IManagedSequencePoint>();
      while (myCurrentIndex < myExtendedSequencePoints.Count)
      {
        var sequencePoint = MergeWhileNeedRedirect();
        sequencePoints.Add(sequencePoint);
      }

      return sequencePoints;
    }

    [NotNull]
    private CompositeSequencePoint MergeWhileNeedRedirect()
    {
      var sequencePoint = CreateCompositeSequencePoint();
      // The pre-increment moves past the point just used, and on break the cursor rests on the
      // point that opens the next composite.
      while (++myCurrentIndex < myExtendedSequencePoints.Count)
      {
        var nextSequencePoint = GetCurrentSequencePoint();
        if (!NeedRedirect(nextSequencePoint))
        {
          break;
        }

        sequencePoint.MergeSequencePoint(nextSequencePoint);
      }

      return sequencePoint;
    }

    private ExtendedSequencePoint GetCurrentSequencePoint()
    {
      return myExtendedSequencePoints[myCurrentIndex];
    }

    [NotNull]
    private CompositeSequencePoint CreateCompositeSequencePoint()
    {
      return new CompositeSequencePoint(GetCurrentSequencePoint());
    }

    private static bool NeedRedirect(ExtendedSequencePoint sequencePoint)
    {
      // FirstOrDefault on an empty list yields a default struct with a null Instruction, so a
      // point without instructions never redirects.
      var instruction = sequencePoint.Instructions.FirstOrDefault().Instruction;
      return instruction != null && instruction.Offset != sequencePoint.Instructions.First().RedirectedInstruction.Offset;
    }
  }
}
