/*
 * Builds a single-runtime enumerator for a CoreCLR target from its debug files, using the folder
 * that holds the dbgshim library as the runtime directory.
 */
using System;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.Pinvoke;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Microsoft.Win32;
using Mono.Debugging.Win32.ComInterfacesImpl.RuntimeEnumeration;

namespace Mono.Debugging.Win32.Utils
{
  public static class CoreClrDebugFilesUtil
  {
    private static readonly ILogger ourLogger = Logger.GetLogger("CoreClrDebugFilesUtil");

    public static IRuntimeEnumerator CreateSimpleRuntimeEnumerator(this CoreClrDebugFiles coreClrFiles,
      Version versionInfo)
    {
      var runtimeDirectory = coreClrFiles.DbgShimLibrary.Directory;
      // The four-argument Version constructor rejects negative components, so Build and Revision
      // must be set; a Version created as 6.0 has them at -1 and throws here.
      var finalVersionInfo = new Version(versionInfo.Major, versionInfo.Minor, versionInfo.Build,
        versionInfo.Revision);
      return new CoreClrRuntimeEnumerator(new RuntimeInfo(finalVersionInfo, runtimeDirectory));
    }
  }
}
