using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Util;
using Mono.Debugging.Win32.Threads;

namespace Mono.Debugging.Win32
{
  /// <summary>
  /// A session over the .NET Framework's runtime, as opposed to .NET Core's.
  /// </summary>
  public class DesktopClrDebuggerSession : CorDebuggerSession
  {
    public DesktopClrDebuggerSession([NotNull] ILogger logger, [NotNull] ICorDebugProcess corProcess, [NotNull] CorThreadsManager threadsManager)
      : base(logger, corProcess, threadsManager)
    {
    }
  }
}
