/*
 * An exception that records the IL instruction on which interpretation stopped, in a read-only
 * field for whoever catches it.
 */
using System;
using JetBrains.Metadata.IL;

namespace Mono.Debugging.Backend.DFA
{
  public class AbortInterpretationException : Exception
  {
    public readonly Instruction InstructionWeStopInterpOn;
    public AbortInterpretationException(Instruction instructionWeStopInterpOn) => InstructionWeStopInterpOn = instructionWeStopInterpOn;
  }
}
