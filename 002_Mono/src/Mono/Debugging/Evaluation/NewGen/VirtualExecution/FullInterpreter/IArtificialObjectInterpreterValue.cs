/*
 * An artificial object of a metadata class type. Its fields are keyed by FieldSpecification and
 * can be listed, read and written, and writing a field hands back its previous value.
 */
using System.Collections.Generic;
using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.FullInterpreter
{
  public interface IArtificialObjectInterpreterValue : IArtificialInterpreterValue
  {
    IReadOnlyDictionary<FieldSpecification, IInterpreterValue> GetFields();

    IMetadataClassType MetadataType { get; }
    IInterpreterValue GetFieldValue(FieldSpecification fieldSpecification);

    /// <summary>
    /// Returns old value
    /// </summary>
    IInterpreterValue SetFieldValue(FieldSpecification fieldSpecification, IInterpreterValue interpreterValue);
  }
}
