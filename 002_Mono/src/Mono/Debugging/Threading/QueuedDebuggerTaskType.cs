namespace Mono.Debugging.Threading
{
  /// <summary>
  /// What a queued task or a wait is for.
  /// </summary>
  public enum QueuedDebuggerTaskType
  {
    GeneralEvaluation
  }
}
