namespace Debugger.Common.PathResolution
{
  /// <summary>
  /// A source path as the user's machine knows it.
  /// </summary>
  public interface IUserDebugPath
  {
  }
}
