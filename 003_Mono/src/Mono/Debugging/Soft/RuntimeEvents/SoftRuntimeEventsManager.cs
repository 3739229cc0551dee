using Mono.Debugging.Autofac;

namespace Mono.Debugging.Soft.RuntimeEvents
{
  /// <summary>
  /// The state of the runtime's events beyond the break events.
  /// </summary>
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftRuntimeEventsManager
  {
    /// <summary>
    /// Whether the eternal-suspend breaker mode is on; each reported stop turns it off.
    /// </summary>
    public bool EternalSuspendBreakerModeEnabled { get; private set; }

    public void SetEternalSuspendBreakerModeEnabled(bool enabled)
    {
      EternalSuspendBreakerModeEnabled = enabled;
    }
  }
}
