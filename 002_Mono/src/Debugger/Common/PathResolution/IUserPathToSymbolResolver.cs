namespace Debugger.Common.PathResolution
{
  /// <summary>
  /// Turns a path on the user's machine into the path written in the symbols.
  /// </summary>
  public interface IUserPathToSymbolResolver
  {
  }
}
