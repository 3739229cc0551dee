namespace Mono.Debugging.Client.DebuggerOptions
{
  /// <summary>
  /// The options a session runs with.
  /// </summary>
  public interface IDebuggerSessionOptions
  {
    IEvaluationOptions EvaluationOptions { get; }
  }
}
