/*
 * Reports data breakpoints as unavailable: both capability checks return false and lookups return
 * null. Setting or removing one throws NotSupportedException, so a caller has to check
 * CanSetDataBreakpoint first.
 */
using System;
using JetBrains.Util;
using Mono.Debugging.Client.Values;

namespace Mono.Debugging.Client.DummyDebugger
{
  public class DummyDataBreakpoints : IDataBreakpoints
  {
    public DataBreakpoint SetDataBreakpoint(IValueEntity value)
    {
      throw new NotSupportedException();
    }

    public void RemoveDataBreakpoint(IValueEntity value)
    {
      throw new NotSupportedException();
    }

    public DataBreakpoint GetDataBreakpointForValue(IValueEntity value)
    {
      return null;
    }

    public bool CanSetDataBreakpoint(IValueEntity value)
    {
      return false;
    }

    public bool CanSetDataBreakpoints
    {
      get { return false; }
    }
  }
}
