using JetBrains.Annotations;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Client.StepHelpers
{
  /// <summary>
  /// Defines behaviour for mediator class performing additional stepping (e.g. stepping out from lambda).
  /// </summary>
  public interface IDebuggerStepHelper
  {
    /// <summary>
    /// Should be called on step completed for additionally process state.
    /// </summary>
    /// <param name="backtrace">Backtrace at the moment step completed.</param>
    /// <param name="threadId">Id of the stepping thread.</param>
    /// <returns>True if stepping completed and expression evaluated, false if continue break is needed.</returns>
    bool ProcessStateOnStepCompleted(ICallStack backtrace, long threadId);
    
    /// <summary>
    /// Should be called on step cancelled to perform additional cleanup (i.e. remove temporal breakpoints).
    /// </summary>
    void Cancel();
  }
}
