// Stand-in for JetBrains.Debugger.CorApi's CorDebugFactory: finds the runtimes installed on the
// machine.
using System.Collections.Generic;
using System.Linq;

namespace JetBrains.Debugger.CorApi.ComInterop
{
  public static class CorDebugFactory
  {
    /// <summary>
    /// The Windows runtime host isn't here: the host puts the installed runtimes in.
    /// </summary>
    public static List<ICLRRuntimeInfo> InstalledRuntimes { get; } = new List<ICLRRuntimeInfo>();

    public static IEnumerable<ICLRRuntimeInfo> GetInstalledRuntimes()
    {
      return InstalledRuntimes.ToList();
    }
  }
}
