namespace Debugger.Common.PathResolution
{
  /// <summary>
  /// Turns a path written in the symbols into a path on the user's machine.
  /// </summary>
  public interface ISymbolToUserPathResolver
  {
  }
}
