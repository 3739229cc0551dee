namespace Mono.Debugging.Client.Steppers
{
  /// <summary>
  /// What a step handler decides after a step: stop here (ContinueBreaking lets the next handler
  /// decide), let the program run, or step on.
  /// </summary>
  public enum StepHandleResult
  {
    ContinueBreaking,
    ContinueExecution,
    StepOut,
    StepInto,
    StepRangeInto,
    StepOver
  }
}
