// Stand-in for JetBrains.Util's FileSystemPath: an absolute or relative file path compared by its
// full text.
using System;

namespace JetBrains.Util
{
  public sealed class FileSystemPath : IEquatable<FileSystemPath>
  {
    public static readonly FileSystemPath Empty = new FileSystemPath("");

    public enum Existence
    {
      Missing,
      File,
      Directory
    }

    private FileSystemPath(string fullPath)
    {
      FullPath = fullPath;
    }

    public string FullPath { get; }

    public bool IsEmpty => FullPath.Length == 0;

    public FileSystemPath Directory => TryParse(System.IO.Path.GetDirectoryName(FullPath));

    public static FileSystemPath TryParse(string path)
    {
      return string.IsNullOrEmpty(path) || path.IndexOfAny(System.IO.Path.GetInvalidPathChars()) >= 0 ? Empty : new FileSystemPath(path);
    }

    public bool Equals(FileSystemPath other)
    {
      return other != null && string.Equals(FullPath, other.FullPath, StringComparison.Ordinal);
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as FileSystemPath);
    }

    public override int GetHashCode()
    {
      return FullPath.GetHashCode();
    }

    public override string ToString()
    {
      return FullPath;
    }
  }
}
