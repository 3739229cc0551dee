namespace Mono.Debugging.Evaluation
{
  public interface IDebuggerPrioritizationObject
  {
    /// <summary>
    /// Whether this object is able to take part in priority-based re-evaluation.
    /// </summary>
    bool CanBePrioritized();

    /// <summary>
    /// This value is used to detect when we should re-eval object with another priority.
    /// </summary>
    /// <returns>true if this object was requested with another priority</returns>
    bool IsPrioritized();
  }
}
