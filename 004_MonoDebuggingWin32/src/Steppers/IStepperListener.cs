/*
 * Declares a single callback, BeforeStepOut, that receives the current StepContext.
 */
namespace Mono.Debugging.Win32.Steppers
{
  public interface IStepperListener
  {
    void BeforeStepOut(Impl.StepContext ctx);
  }
}
