// Stand-in for JetBrains.Debugger.CorApi's ICLRRuntimeInfo: an installed .NET Framework runtime.
using System;
using JetBrains.Util;

namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICLRRuntimeInfo
  {
    Version GetVersion();

    FileSystemPath GetRuntimeDirectory();
  }
}
