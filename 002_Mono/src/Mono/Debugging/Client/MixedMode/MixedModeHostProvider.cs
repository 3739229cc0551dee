using JetBrains.Annotations;

namespace Mono.Debugging.Client.MixedMode
{
  /// <summary>
  /// Makes the mixed-mode host of a backend's session when the options ask for mixed mode.
  /// </summary>
  public abstract class MixedModeHostProvider
  {
    private readonly IMixedModeDebuggerWorkerOptions myOptions;

    protected MixedModeHostProvider(IMixedModeDebuggerWorkerOptions options)
    {
      myOptions = options;
    }

    /// <summary>
    /// A new host bound to the options' LLDB process, or null when the options don't ask for
    /// mixed mode.
    /// </summary>
    [CanBeNull]
    public IMixedModeHost GetHost()
    {
      if (!myOptions.IsMixedMode)
        return null;
      var host = GetHostForDebuggeeRuntime();
      host.SetLLDBProcessId(myOptions.LLDBProcessId);
      return host;
    }

    protected abstract IMixedModeHost GetHostForDebuggeeRuntime();
  }
}
