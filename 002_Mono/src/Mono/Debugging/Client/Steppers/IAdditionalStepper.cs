namespace Mono.Debugging.Client.Steppers
{
  /// <summary>
  /// May take a step over from the stepper: true when it did the step itself.
  /// </summary>
  public interface IAdditionalStepper<TThread, TStepContext>
    where TThread : class
    where TStepContext : StepContext<TThread>
  {
    int Priority { get; }

    bool TryStepInto(TStepContext stepContext);

    bool TryStepOver(TStepContext stepContext);

    bool TryStepOut(TStepContext stepContext);
  }
}
