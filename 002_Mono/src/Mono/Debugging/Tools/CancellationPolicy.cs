namespace Mono.Debugging.Tools
{
  /// <summary>
  /// When a running operation is cancelled.
  /// </summary>
  public enum CancellationPolicy
  {
    OnSessionContinue,
    CancelMethodAndVariableEvaluation
  }
}
