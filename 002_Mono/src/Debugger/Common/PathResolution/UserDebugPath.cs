using JetBrains.Util;

namespace Debugger.Common.PathResolution
{
  /// <summary>
  /// A path on the user's machine, which a symbol path names when it is the same path.
  /// </summary>
  public class UserDebugPath : IUserDebugPath
  {
    public UserDebugPath(FileSystemPath path)
    {
      Path = path;
    }

    public FileSystemPath Path { get; }

    public bool Match(ISymbolUrl url)
    {
      return Match(url.Url);
    }

    public bool Match(string symbolPath)
    {
      return Path.Equals(FileSystemPath.TryParse(symbolPath));
    }

    public ShortName ShortName => new ShortName(Path.FullPath);

    public override string ToString()
    {
      return Path.ToString();
    }
  }
}
