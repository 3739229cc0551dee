namespace Mono.Debugging.Client.DebuggerOptions
{
  /// <summary>
  /// How expressions are evaluated in the debugged program.
  /// </summary>
  public interface IEvaluationOptions
  {
    IInterpreterOptions InterpreterOptions { get; }
  }
}
