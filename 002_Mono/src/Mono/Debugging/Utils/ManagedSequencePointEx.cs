using JetBrains.Annotations;
using Mono.Debugging.Client.ManagedSymbols;

namespace Mono.Debugging.Utils
{
  public static class ManagedSequencePointEx
  {
    /// <summary>
    /// A point whose end comes before its start has no valid end; it is taken to end with its start
    /// line.
    /// </summary>
    public static int EndLineOrStartLineIfInvalid([NotNull] this IManagedSequencePoint sequencePoint)
    {
      return HasValidEnd(sequencePoint) ? sequencePoint.EndLine : sequencePoint.StartLine;
    }

    public static int EndColumnOrMaxValue([NotNull] this IManagedSequencePoint sequencePoint)
    {
      return HasValidEnd(sequencePoint) ? sequencePoint.EndColumn : int.MaxValue;
    }

    private static bool HasValidEnd(IManagedSequencePoint sequencePoint)
    {
      return sequencePoint.EndLine > sequencePoint.StartLine || sequencePoint.EndLine == sequencePoint.StartLine && sequencePoint.EndColumn > sequencePoint.StartColumn;
    }
  }
}
