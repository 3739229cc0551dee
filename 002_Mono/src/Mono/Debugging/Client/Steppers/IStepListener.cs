namespace Mono.Debugging.Client.Steppers
{
  /// <summary>
  /// Told before each step starts and when the debugger stops.
  /// </summary>
  public interface IStepListener<TThread, TStepContext>
    where TThread : class
    where TStepContext : StepContext<TThread>
  {
    void BeforeStepInto(TStepContext stepContext);

    void BeforeStepOver(TStepContext stepContext);

    void BeforeStepOut(TStepContext stepContext);

    void BeforeSmartStepInto(SmartStepIntoInfo smartStepIntoInfo);

    void OnDebuggerBreak();
  }
}
