/*
 * An artificial value that wraps another artificial value as a box.
 */
namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.FullInterpreter
{
  public interface IArtificialBoxedInterpreterValue : IArtificialInterpreterValue
  {
    IArtificialInterpreterValue BoxedValue { get; }
  }
}
