namespace Mono.Debugging.Client.StepHelpers
{
  /// <summary>
  /// Used to mediate between step over and <see cref="IDebuggerStepHelper"/>.
  /// </summary>
  public interface IDebuggerStepOverHelper : IDebuggerStepHelper
  {
    /// <summary>
    /// Should be called to initiate step over.
    /// </summary>
    void InitStepOver();
  }
}
