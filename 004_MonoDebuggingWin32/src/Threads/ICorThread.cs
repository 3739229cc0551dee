using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;

namespace Mono.Debugging.Win32.Threads
{
  /// <summary>
  /// A managed thread as the backend steps and inspects it.
  /// </summary>
  public interface ICorThread
  {
    [NotNull]
    ICorDebugThread CorDebugThread { get; }

    /// <summary>
    /// The operating system's id of the thread.
    /// </summary>
    uint ThreadId { get; }
  }
}
