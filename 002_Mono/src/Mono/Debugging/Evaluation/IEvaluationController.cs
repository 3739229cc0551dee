namespace Mono.Debugging.Evaluation
{
  /// <summary>
  /// Provide API for evaluation controllers - an instance providing non-SDB-specific logic
  /// for hanging evaluation terminating.
  /// </summary>
  public interface IEvaluationController
  {
    /// <summary>
    /// Should perform actions needed to shutdown any async evaluations or breakpoint hits.
    /// </summary>
    void CancelAsyncOperations();
  }
}
