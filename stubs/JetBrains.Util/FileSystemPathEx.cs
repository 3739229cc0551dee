// Stand-in for JetBrains.Util's FileSystemPath helpers.
namespace JetBrains.Util
{
  public static class FileSystemPathEx
  {
    public static bool IsNullOrEmpty(FileSystemPath path)
    {
      return path == null || path.IsEmpty;
    }

    /// <summary>
    /// A Windows path rooted at the current drive, such as "\dir\file".
    /// </summary>
    public static bool IsRelativeToDriveRoot(this FileSystemPath path)
    {
      return System.IO.Path.DirectorySeparatorChar == '\\' && path.FullPath.StartsWith("\\") && !path.FullPath.StartsWith("\\\\");
    }
  }
}
