using JetBrains.Annotations;

namespace Mono.Debugging.Client.Events
{
  /// <summary>
  /// A stop at the end of a step, with what the stepper logged on the way when step logging is on.
  /// </summary>
  public class StepCompletedTargetEventArgs : TargetEventArgs
  {
    public StepCompletedTargetEventArgs([CanBeNull] string stepLog)
      : base(TargetEventType.TargetStopped)
    {
      StepLog = stepLog;
    }

    [CanBeNull]
    public string StepLog { get; }
  }
}
