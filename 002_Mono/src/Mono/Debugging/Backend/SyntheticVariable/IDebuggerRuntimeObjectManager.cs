namespace Mono.Debugging.Backend.SyntheticVariable
{
  /// <summary>
  /// Keeps objects of the debugged program alive for the user, such as the results of evaluations.
  /// </summary>
  public interface IDebuggerRuntimeObjectManager
  {
  }
}
