namespace Debugger.Common.PathResolution
{
  /// <summary>
  /// A path as the symbols write it.
  /// </summary>
  public class SymbolUrl : ISymbolUrl
  {
    public SymbolUrl(string url)
    {
      Url = url;
    }

    public string Url { get; }

    public bool Match(string symbolPath)
    {
      return Url == symbolPath;
    }

    public ShortName ShortName => new ShortName(Url);

    public override string ToString()
    {
      return Url;
    }
  }
}
