namespace Mono.Debugging.Evaluation
{
  /// <summary>
  /// The helper assembly loaded into the debugged program, for the backend's value type.
  /// </summary>
  public interface IDebuggingHelper<TValue> where TValue : class
  {
  }
}
