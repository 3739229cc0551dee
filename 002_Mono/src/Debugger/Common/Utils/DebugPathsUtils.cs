using Debugger.Common.PathResolution;
using JetBrains.Annotations;

namespace Debugger.Common.Utils
{
  public static class DebugPathsUtils
  {
    /// <summary>
    /// The user's path for a path of the symbols.
    /// </summary>
    [NotNull]
    public static IUserDebugPath ResolveUserPathOrConvertUrl([NotNull] ISymbolUrl url, [NotNull] IPathResolutionManager pathResolutionManager)
    {
      return pathResolutionManager.CreateUserPathFrom(url.Url);
    }
  }
}
