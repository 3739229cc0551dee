using JetBrains.Annotations;
using Mono.Debugger.Soft;

namespace Mono.Debugging.Soft.Breakpoints
{
  public static class SoftBreakEventsUtil
  {
    /// <summary>
    /// True when the hit is dealt with without a stop: the break action of its breakpoint is off.
    /// </summary>
    public static bool HandleBreakpoint([NotNull] SoftDebuggerSession session, [NotNull] ThreadMirror thread,
      [NotNull] EventRequest request)
    {
      var breakEventInfo = session.BreakpointsManager.GetBreakEventInfo(request);
      return breakEventInfo != null && breakEventInfo.BreakEvent.VerifyBreakActionOnHit();
    }
  }
}
