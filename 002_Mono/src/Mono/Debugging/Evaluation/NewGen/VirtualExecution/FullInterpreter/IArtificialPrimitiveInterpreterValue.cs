/*
 * An artificial primitive: the raw value and its metadata element type.
 */
using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.FullInterpreter
{
  public interface IArtificialPrimitiveInterpreterValue : IArtificialInterpreterValue
  {
    object Value { get; }
    ElementType ElementType { get; }
  }
}
