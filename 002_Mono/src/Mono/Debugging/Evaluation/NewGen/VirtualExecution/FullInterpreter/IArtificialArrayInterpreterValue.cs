/*
 * An interpreter-made array with an unsigned length and a metadata element type. Its elements are
 * read and written by index, and it can be enumerated as interpreter values.
 */
using System.Collections.Generic;
using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.FullInterpreter
{
  public interface IArtificialArrayInterpreterValue : IArtificialInterpreterValue, IEnumerable<IInterpreterValue>
  {
    IInterpreterValue GetElement(int index);
    IInterpreterValue SetElement(int index, IInterpreterValue valueToSet);

    uint Length { get; }
    IMetadataType ElementType { get; }
  }
}
