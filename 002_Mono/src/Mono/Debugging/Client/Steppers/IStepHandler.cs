using JetBrains.Annotations;

namespace Mono.Debugging.Client.Steppers
{
  /// <summary>
  /// Decides, after a step completes, whether to stop there; handlers are asked highest priority first.
  /// </summary>
  public interface IStepHandler<TThread, TAfterStepState, TStepContext>
    where TThread : class
    where TAfterStepState : AfterStepState<TThread, TStepContext>
    where TStepContext : StepContext<TThread>
  {
    int Priority { get; }

    StepHandleResult TryStepComplete(TAfterStepState state, [CanBeNull] ThreadSteppingState initialSteppingState);
  }
}
