// In-memory stand-in for a JetBrains.Debugger.CorApi ICLRRuntimeInfo: a runtime version and folder.
using System;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Util;

namespace JetBrains.Debugger.CorApi.InMemory
{
  public class ClrRuntimeInfo : CorDebugComObject, ICLRRuntimeInfo
  {
    public ClrRuntimeInfo(Version version, FileSystemPath runtimeDirectory)
    {
      Version = version;
      RuntimeDirectory = runtimeDirectory;
    }

    public Version Version { get; }

    public FileSystemPath RuntimeDirectory { get; }

    public Version GetVersion()
    {
      return Version;
    }

    public FileSystemPath GetRuntimeDirectory()
    {
      return RuntimeDirectory;
    }
  }
}
