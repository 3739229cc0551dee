// Stand-in for JetBrains.Debugger.CorApi's CoreClrDebugFiles: the files needed to debug a .NET Core
// runtime.
using JetBrains.Util;

namespace JetBrains.Debugger.CorApi.Pinvoke
{
  public class CoreClrDebugFiles
  {
    public CoreClrDebugFiles(FileSystemPath dbgShimLibrary)
    {
      DbgShimLibrary = dbgShimLibrary;
    }

    public FileSystemPath DbgShimLibrary { get; }
  }
}
