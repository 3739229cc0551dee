namespace Mono.Debugging.Client.DebuggerOptions
{
  /// <summary>
  /// The options a session runs with.
  /// </summary>
  public interface IDebuggerSessionOptions
  {
    IEvaluationOptions EvaluationOptions { get; }

    /// <summary>
    /// Only the program's own assemblies are stepped into and stopped in.
    /// </summary>
    bool ProjectAssembliesOnly { get; }

    /// <summary>
    /// Code without sources is shown from external symbols rather than stepped through.
    /// </summary>
    bool EnableExternalSourceDebug { get; }

    bool StepOverPropertiesAndOperators { get; }

    /// <summary>
    /// Every step stops where it completes, without asking the step handlers.
    /// </summary>
    bool DisableSteppingHandlers { get; }
  }
}
