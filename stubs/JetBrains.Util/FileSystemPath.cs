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

    public bool IsAbsolute => !IsEmpty && System.IO.Path.IsPathRooted(FullPath) && !this.IsRelativeToDriveRoot();

    /// <summary>
    /// Here every path that parsed is valid; a path with characters this OS refuses never parses.
    /// </summary>
    public bool IsValidOnCurrentOS => !IsEmpty;

    public bool ExistsFile => !IsEmpty && System.IO.File.Exists(FullPath);

    public FileSystemPath Directory => IsEmpty ? Empty : TryParse(System.IO.Path.GetDirectoryName(FullPath));

    /// <summary>
    /// The extension may be given with or without its leading dot.
    /// </summary>
    public FileSystemPath ChangeExtension(string extension)
    {
      return IsEmpty ? Empty : TryParse(System.IO.Path.ChangeExtension(FullPath, extension));
    }

    public FileSystemPath MakeAbsoluteBasedOn(FileSystemPath basePath)
    {
      return IsAbsolute ? this : TryParse(System.IO.Path.GetFullPath(System.IO.Path.Combine(basePath.FullPath, FullPath)));
    }

    public static FileSystemPath TryParse(string path)
    {
      return string.IsNullOrEmpty(path) || path.IndexOfAny(System.IO.Path.GetInvalidPathChars()) >= 0 ? Empty : new FileSystemPath(path);
    }

    public bool Equals(FileSystemPath other)
    {
      return !(other is null) && string.Equals(FullPath, other.FullPath, StringComparison.Ordinal);
    }

    public static bool operator ==(FileSystemPath left, FileSystemPath right)
    {
      return left is null ? right is null : left.Equals(right);
    }

    public static bool operator !=(FileSystemPath left, FileSystemPath right)
    {
      return !(left == right);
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
