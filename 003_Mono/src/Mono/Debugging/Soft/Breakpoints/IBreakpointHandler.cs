using JetBrains.Annotations;
using Mono.Debugger.Soft;

namespace Mono.Debugging.Soft.Breakpoints
{
  /// <summary>
  /// May claim a breakpoint hit for itself: the program then runs on without a stop.
  /// </summary>
  public interface IBreakpointHandler
  {
    bool HandleBreakpoint([NotNull] BreakpointEvent breakpointEvent);
  }
}
