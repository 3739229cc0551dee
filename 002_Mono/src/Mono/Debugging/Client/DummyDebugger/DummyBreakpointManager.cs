/*
 * Accepts breakpoint, run-to-cursor, catchpoint and method-breakpoint requests and drops them.
 * Nothing is stored, and the beforeInsert and statusChangedHandler callbacks passed in are not
 * invoked. Queries answer as if no break events exist: SourceLocationContainsBreakpoint and Remove
 * return false, GetStatus reports Disconnected for any break event, and BreakEvents is an empty
 * list. Binding, enabling, disabling, deactivating, clearing and terminating calls likewise do
 * nothing.
 */
using System.Collections.Generic;
using Debugger.Common.PathResolution;
using JetBrains.Lifetimes;
using Mono.Debugging.Client.Breakpoints;
using JetBrains.Util;

namespace Mono.Debugging.Client.DummyDebugger
{
  public class DummyBreakpointManager : IBreakpointsManager
  {
    public void AddBreakpoint(Lifetime lifetime, IUserDebugPath fileName, int line, int column,
      bool isSolutionFile, bool isMultiMethodBreakpoint, System.Action<LineBreakpoint> beforeInsert,
      System.Action<LineBreakpoint, BreakEventStatus, string> statusChangedHandler)
    {
    }

    public void AddRunToCursorBreakpoint(IUserDebugPath fileName, int line, int column)
    {
    }

    public void AddRunToCursorMethodBreakpoint(string typeName, string methodName, IReadOnlyList<string> parameters)
    {
    }

    public void AddCatchpoint(Lifetime lifetime, string exceptionName, bool includeSubclasses, bool justMyCode, System.Action<Catchpoint> beforeInsert,
      System.Action<Catchpoint, BreakEventStatus, string> statusChangedHandler)
    {
    }

    public void AddMethodBreakpoint(Lifetime lifetime, string clrTypeName, string methodName, System.Action<MethodBreakpoint> beforeInsert,
      System.Action<MethodBreakpoint, BreakEventStatus, string> statusChangedHandler)
    {
    }

    public bool SourceLocationContainsBreakpoint(SourceLocation location)
    {
      return false;
    }

    public void BindBreakEventsForPath(IUserDebugPath path)
    {
    }

    public void DeactivateBreakEvents()
    {
    }

    /// <summary>
    /// Returns false for any break event, because none is ever kept and so none can be removed.
    /// </summary>
    public bool Remove(BreakEvent breakEvent)
    {
      return false;
    }

    public void RemoveBreakEvents<TBreakEvent>() where TBreakEvent : BreakEvent
    {
    }

    public BreakEventStatus GetStatus(BreakEvent breakEvent)
    {
      return BreakEventStatus.Disconnected;
    }

    public void EnableAllNonInternalBreakEvents()
    {
    }

    public void DisableAllNonInternalBreakEvents()
    {
    }

    public void Clear()
    {
    }

    public void TerminateRunToCursorBreakpoints()
    {
    }

    /// <summary>
    /// Each read returns the same shared EmptyList instance rather than building a new collection.
    /// </summary>
    public ICollection<BreakEvent> BreakEvents
    {
      get { return EmptyList<BreakEvent>.Instance; }
    }
  }
}
