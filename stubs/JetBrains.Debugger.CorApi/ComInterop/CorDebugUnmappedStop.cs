// Stand-in for JetBrains.Debugger.CorApi's CorDebugUnmappedStop: the kinds of unmapped code a
// stepper stops in.
using System;

namespace JetBrains.Debugger.CorApi.ComInterop
{
  [Flags]
  public enum CorDebugUnmappedStop
  {
    STOP_UNMANAGED = 0x10
  }
}
