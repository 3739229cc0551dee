using Mono.Debugging.Autofac;

namespace Mono.Debugging.Client.MixedMode
{
  /// <summary>
  /// The options a session has when the host hands in none of its own: managed code only.
  /// </summary>
  [DebuggerSessionComponent]
  public class MixedModeDebuggerWorkerOptions : IMixedModeDebuggerWorkerOptions
  {
    public bool IsMixedMode { get; set; }

    public long LLDBProcessId { get; set; }
  }
}
