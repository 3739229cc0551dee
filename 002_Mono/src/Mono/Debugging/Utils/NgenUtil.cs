/*
 * Maps the file name of a native image back to the assembly it came from, for both plain strings
 * and FileSystemPath values.
 */
using System;
using System.IO;
using JetBrains.Util;

namespace Mono.Debugging.Utils
{
  public class NgenUtil
  {
    public static string GetOrdinaryAssemblyNameFromNGen(string ngenName)
    {
      var extension = Path.GetExtension(ngenName);
      if (extension == null)
        return ngenName;
      // Only the ".ni" right before the real extension is cut, so "Foo.ni.dll" gives "Foo.dll",
      // while "Foo.dll" and "Foo.ni.exe.dll" come back unchanged.
      var ngenSuffix = ".ni" + extension;
      return ngenName.EndsWith(ngenSuffix)
        ? ngenName.Substring(0, ngenName.Length - ngenSuffix.Length) + extension
        : ngenName;
    }

    public static FileSystemPath GetOrdinaryAssemblyNameFromNGen(FileSystemPath ngenName)
    {
      return FileSystemPath.TryParse(GetOrdinaryAssemblyNameFromNGen(ngenName.FullPath));
    }
  }
}
