/*
 * The contract for a session's break event store: add line breakpoints and catchpoints with
 * callbacks, remove them, read their status and list them.
 */
using System;
using System.Collections.Generic;
using Debugger.Common.PathResolution;
using JetBrains.Lifetimes;

namespace Mono.Debugging.Client.Breakpoints
{
  /// <summary>
  /// Holds the break events of a session.
  /// </summary>
  public interface IBreakpointsManager
  {
    /// <summary>
    /// beforeInsert sees the new breakpoint before it is stored. statusChangedHandler gets it back
    /// together with each new status and message.
    /// </summary>
    void AddBreakpoint(Lifetime lifetime, IUserDebugPath fileName, int line, int column,
      bool isSolutionFile, bool isMultiMethodBreakpoint, Action<LineBreakpoint> beforeInsert,
      Action<LineBreakpoint, BreakEventStatus, string> statusChangedHandler);

    void AddCatchpoint(Lifetime lifetime, string exceptionName, bool includeSubclasses, bool justMyCode,
      Action<Catchpoint> beforeInsert, Action<Catchpoint, BreakEventStatus, string> statusChangedHandler);

    /// <summary>
    /// In SoftBreakpointsManager this returns false when the event is not held.
    /// </summary>
    bool Remove(BreakEvent breakEvent);

    /// <summary>
    /// SoftBreakpointsManager reports Disconnected for an event it does not hold.
    /// </summary>
    BreakEventStatus GetStatus(BreakEvent breakEvent);

    ICollection<BreakEvent> BreakEvents { get; }
  }
}
