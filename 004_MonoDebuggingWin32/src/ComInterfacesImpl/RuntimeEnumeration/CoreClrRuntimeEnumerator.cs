/*
 * Wraps one runtime that is already known so it can be handed out wherever installed runtimes are
 * enumerated.
 */
using System.Collections.Generic;

namespace Mono.Debugging.Win32.ComInterfacesImpl.RuntimeEnumeration
{
  public class CoreClrRuntimeEnumerator : IRuntimeEnumerator
  {
    private RuntimeInfo RuntimeInfo;
    public CoreClrRuntimeEnumerator(RuntimeInfo runtimeInfo)
    {
      RuntimeInfo = runtimeInfo;
    }

    public IEnumerable<RuntimeInfo> EnumerateRuntimeInfos()
    {
      // Each call returns a new one-element array that holds the instance given to the
      // constructor.
      return new RuntimeInfo[] { RuntimeInfo };
    }
  }
}
