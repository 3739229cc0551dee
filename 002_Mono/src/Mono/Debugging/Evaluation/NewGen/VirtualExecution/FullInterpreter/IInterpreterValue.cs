/*
 * Root interpreter value: reports whether it is a reference and whether default.
 */
namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.FullInterpreter
{
  public interface IInterpreterValue
  {
    bool IsReferenceValue { get; }
    bool IsDefault { get; }
  }
}
