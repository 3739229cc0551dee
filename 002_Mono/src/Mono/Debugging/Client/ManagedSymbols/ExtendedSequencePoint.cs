/*
 * Two immutable value pairs: an IL instruction with the instruction it is redirected to, and a
 * symbol sequence point with the instructions that belong to it. SequencePointMerger compares the
 * offsets in the first pair to decide which points to combine.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Metadata.IL;

namespace Mono.Debugging.Client.ManagedSymbols
{
  /// <summary>
  /// A default value has both properties null, and SequencePointMerger.NeedRedirect relies on that
  /// when FirstOrDefault meets an empty list.
  /// </summary>
  public struct ExtendedInstruction
  {
    [NotNull]
    public Instruction Instruction { get; }

    [NotNull]
    public Instruction RedirectedInstruction { get; }

    public ExtendedInstruction([NotNull] Instruction instruction, [NotNull] Instruction redirectedInstruction)
    {
      Instruction = instruction;
      RedirectedInstruction = redirectedInstruction;
    }

    [NotNull]
    public static ExtendedInstruction Create([NotNull] Instruction instruction, [NotNull] Instruction redirectedInstruction)
    {
      return new ExtendedInstruction(instruction, redirectedInstruction);
    }
  }

  public struct ExtendedSequencePoint
  {
    [NotNull]
    public IManagedSequencePoint SequencePoint { get; }

    [NotNull]
    [ItemNotNull]
    public IReadOnlyList<ExtendedInstruction> Instructions { get; }

    public ExtendedSequencePoint([NotNull] IManagedSequencePoint sequencePoint, [NotNull] [ItemNotNull] IReadOnlyList<ExtendedInstruction> instructions)
    {
      SequencePoint = sequencePoint;
      Instructions = instructions;
    }

    [NotNull]
    public static ExtendedSequencePoint Create([NotNull] IManagedSequencePoint sequencePoint, [NotNull] [ItemNotNull] IReadOnlyList<ExtendedInstruction> instructions)
    {
      return new ExtendedSequencePoint(sequencePoint, instructions);
    }
  }
}
