/*
 * Interpreter values that can be reset to default and copied.
 */
namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.FullInterpreter
{
  public interface IArtificialInterpreterValue : IInterpreterValue
  {
    void MakeDefault();

    IArtificialInterpreterValue Copy();
  }
}
