// Stand-in for JetBrains.Util's extension giving an assembly's file path.
using System.Reflection;

namespace JetBrains.Util
{
  public static class AssemblyUtil
  {
    public static FileSystemPath GetPath(this Assembly assembly)
    {
      return FileSystemPath.TryParse(assembly.Location);
    }
  }
}
