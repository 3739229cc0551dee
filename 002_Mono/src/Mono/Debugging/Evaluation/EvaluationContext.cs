namespace Mono.Debugging.Evaluation
{
  /// <summary>
  /// Where and how an expression is evaluated in the debugged program.
  /// </summary>
  public abstract class EvaluationContext
  {
  }
}
