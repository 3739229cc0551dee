/*
 * Lists the runtimes installed on the machine and converts each native runtime description into a
 * RuntimeInfo.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Win32.Utils;

namespace Mono.Debugging.Win32.ComInterfacesImpl.RuntimeEnumeration
{
  public class DesktopRuntimeEnumerator : IRuntimeEnumerator
  {
    public IEnumerable<RuntimeInfo> EnumerateRuntimeInfos()
    {
      var installedRuntimes = CorDebugFactory.GetInstalledRuntimes();
      // Select is lazy, so the conversion runs during enumeration, but the installed runtimes are
      // queried when this method is called.
      return installedRuntimes.Select(x => x.ToRuntimeInfo());
    }
  }
}
