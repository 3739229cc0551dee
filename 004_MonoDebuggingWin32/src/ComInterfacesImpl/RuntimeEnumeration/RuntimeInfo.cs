/*
 * Immutable pair of a runtime's version and its directory, and both constructor arguments are
 * marked not null.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Util;

namespace Mono.Debugging.Win32.ComInterfacesImpl.RuntimeEnumeration
{
  public class RuntimeInfo
  {
    public Version Version { get; }
    public FileSystemPath RuntimeDirectory { get; }

    public RuntimeInfo([NotNull] Version version, [NotNull] FileSystemPath runtimeDirectory)
    {
      Version = version;
      RuntimeDirectory = runtimeDirectory;
    }
  }
}
