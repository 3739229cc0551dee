namespace Mono.Debugging.Client.MixedMode
{
  /// <summary>
  /// Whether the host debugs native code too, and the LLDB process that does it.
  /// </summary>
  public interface IMixedModeDebuggerWorkerOptions
  {
    bool IsMixedMode { get; }

    long LLDBProcessId { get; }
  }
}
