/*
 * An artificial interpreter value that holds a string.
 */
namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.FullInterpreter
{
  public interface IArtificialStringInterpreterValue : IArtificialInterpreterValue
  {
    string Value { get; }
  }
}
