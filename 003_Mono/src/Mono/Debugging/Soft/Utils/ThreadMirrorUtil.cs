/*
 * Maps a runtime thread mirror to the session's SoftDebuggerThread by asking the session's threads
 * manager for it.
 */
using JetBrains.Annotations;
using Mono.Debugger.Soft;
using Mono.Debugging.Soft.Threads;

namespace Mono.Debugging.Soft.Utils
{
  public static class ThreadMirrorUtil
  {
    [NotNull]
    public static SoftDebuggerThread GetDebuggerThread([NotNull] this ThreadMirror thread, [NotNull] SoftDebuggerSession session)
    {
      return session.ThreadsManager.GetThread(thread);
    }
  }
}
