namespace Mono.Debugging.Evaluation
{
  /// <summary>
  /// The expression evaluators of a session.
  /// </summary>
  public interface IExpressionEvaluators
  {
  }
}
