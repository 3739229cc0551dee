// Stand-in for JetBrains.Debugger.CorApi's CorDebugIntercept: the kinds of runtime code a stepper
// stops in.
using System;

namespace JetBrains.Debugger.CorApi.ComInterop
{
  [Flags]
  public enum CorDebugIntercept
  {
    INTERCEPT_EXCEPTION_FILTER = 0x02
  }
}
