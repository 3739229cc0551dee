/*
 * Adds an extension method that reads the version and directory from a native CLR runtime
 * description and packs them into a RuntimeInfo.
 */
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.Pinvoke;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Win32.ComInterfacesImpl.RuntimeEnumeration;

namespace Mono.Debugging.Win32.Utils
{
  public static class ClrRuntimeInfoUtil
  {
    public static RuntimeInfo ToRuntimeInfo([NotNull] this ICLRRuntimeInfo clrRuntimeInfo)
    {
      // The native object is asked for both values on every call, and the result is a snapshot of
      // them.
      var version = clrRuntimeInfo.GetVersion();

      var runtimeDirectory = clrRuntimeInfo.GetRuntimeDirectory();
      return new RuntimeInfo(version, runtimeDirectory);
    }
  }
}
