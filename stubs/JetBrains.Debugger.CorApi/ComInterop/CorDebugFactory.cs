// Stand-in for JetBrains.Debugger.CorApi's CorDebugFactory: finds the runtimes installed on the
// machine.
using System;
using System.Collections.Generic;

namespace JetBrains.Debugger.CorApi.ComInterop
{
  public static class CorDebugFactory
  {
    /// <summary>
    /// Needs the Windows runtime host, so it is not available here.
    /// </summary>
    public static IEnumerable<ICLRRuntimeInfo> GetInstalledRuntimes()
    {
      throw new NotSupportedException("Enumerating the installed .NET Framework runtimes needs Windows.");
    }
  }
}
