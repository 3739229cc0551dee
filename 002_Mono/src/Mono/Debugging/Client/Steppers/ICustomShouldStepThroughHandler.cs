namespace Mono.Debugging.Client.Steppers
{
  /// <summary>
  /// Names code, beyond what the step-through attributes mark, that stepping passes through.
  /// </summary>
  public interface ICustomShouldStepThroughHandler<TThread, TAfterStepState, TStepContext>
    where TThread : class
    where TAfterStepState : AfterStepState<TThread, TStepContext>
    where TStepContext : StepContext<TThread>
  {
    bool ShouldStepThrough(TAfterStepState state);
  }
}
