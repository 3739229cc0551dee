namespace Mono.Debugging.Client.StepHelpers
{
  /// <summary>
  /// Used to mediate between step into and <see cref="IDebuggerStepHelper"/>.
  /// </summary>
  public interface IDebuggerStepIntoHelper : IDebuggerStepHelper
  {
    /// <summary>
    /// Should be called to initiate step into.
    /// </summary>
    void InitStepInto();
  }
}
