/*
 * An artificial enum value: its raw value, the element type of that value, and the enum's class
 * type.
 */
using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.FullInterpreter
{
  public interface IArtificialEnumInterpreterValue : IArtificialInterpreterValue
  {
    object Value { get; }
    ElementType UnderlyingElementType { get; }
    IMetadataClassType EnumType { get; }
  }
}
