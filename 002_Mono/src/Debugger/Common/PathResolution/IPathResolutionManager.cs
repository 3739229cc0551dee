namespace Debugger.Common.PathResolution
{
  /// <summary>
  /// Translates between source paths in the symbols and on the user's machine.
  /// </summary>
  public interface IPathResolutionManager
  {
  }
}
