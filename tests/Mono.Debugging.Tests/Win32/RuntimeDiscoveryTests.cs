/*
 * Tests that runtime enumerators report each runtime's full version and directory: a CoreCLR
 * enumerator built from a libdbgshim path, and a desktop enumerator that reads the shared static
 * CorDebugFactory.InstalledRuntimes list.
 */
using System;
using System.Linq;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.InMemory;
using JetBrains.Debugger.CorApi.Pinvoke;
using JetBrains.Util;
using Mono.Debugging.Win32.ComInterfacesImpl.RuntimeEnumeration;
using Mono.Debugging.Win32.Utils;
using Xunit;

namespace Mono.Debugging.Tests.Win32
{
  public class RuntimeDiscoveryTests
  {
    [Fact]
    public void EnumeratorsGiveEachRuntimeWithItsFullVersionAndDirectory()
    {
      var files = new CoreClrDebugFiles(FileSystemPath.TryParse("/usr/share/dotnet/shared/Microsoft.NETCore.App/8.0.11/libdbgshim.so"));

      var runtime = files.CreateSimpleRuntimeEnumerator(new Version(8, 0, 11, 4)).EnumerateRuntimeInfos().Single();

      Assert.Equal(new Version(8, 0, 11, 4), runtime.Version);
      // The runtime directory is the folder holding libdbgshim.so. The four-part version passed in
      // is kept whole rather than being taken from the folder name.
      Assert.Equal("/usr/share/dotnet/shared/Microsoft.NETCore.App/8.0.11", runtime.RuntimeDirectory.FullPath);

      var desktopRuntimes = new DesktopRuntimeEnumerator();
      // This assertion relies on the static list starting empty.
      Assert.Empty(desktopRuntimes.EnumerateRuntimeInfos());
      CorDebugFactory.InstalledRuntimes.Add(new ClrRuntimeInfo(new Version(4, 0, 30319), FileSystemPath.TryParse("/clr/v4.0.30319")));
      try
      {
        var desktop = desktopRuntimes.EnumerateRuntimeInfos().Single();
        Assert.Equal(new Version(4, 0, 30319), desktop.Version);
        Assert.Equal("/clr/v4.0.30319", desktop.RuntimeDirectory.FullPath);
      }
      finally
      {
        // Clearing the list in finally keeps the added entry from leaking into other tests that
        // read the same static state.
        CorDebugFactory.InstalledRuntimes.Clear();
      }
    }
  }
}
