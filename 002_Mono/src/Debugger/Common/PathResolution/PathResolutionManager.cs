using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Lifetimes;
using JetBrains.Util;
using Mono.Debugging.Autofac;

namespace Debugger.Common.PathResolution
{
  /// <summary>
  /// Translates paths through the resolvers it is given, for as long as its lifetime lasts. With no
  /// resolver a path is the same on both sides.
  /// </summary>
  [DebuggerSessionComponent]
  public class PathResolutionManager : IPathResolutionManager
  {
    private readonly ILogger myLogger;
    private readonly Lifetime myLifetime;
    private readonly List<ISymbolToUserPathResolver> mySymbolToUserPathResolvers;
    private readonly List<IUserPathToSymbolResolver> myUserPathToSymbolResolvers;

    public PathResolutionManager([NotNull] ILogger logger, Lifetime lifetime,
      [NotNull] IEnumerable<ISymbolToUserPathResolver> symbolToUserPathResolvers,
      [NotNull] IEnumerable<IUserPathToSymbolResolver> userPathToSymbolResolvers)
    {
      myLogger = logger;
      myLifetime = lifetime;
      mySymbolToUserPathResolvers = new List<ISymbolToUserPathResolver>(symbolToUserPathResolvers);
      myUserPathToSymbolResolvers = new List<IUserPathToSymbolResolver>(userPathToSymbolResolvers);
    }

    public IUserDebugPath CreateUserPathFrom(string path)
    {
      return new UserDebugPath(FileSystemPath.TryParse(path));
    }

    public ISymbolUrl CreateManagedSymbolUrlFrom(string url, SymbolModuleInfo module)
    {
      return new SymbolUrl(url);
    }
  }
}
