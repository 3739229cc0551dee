/*
 * Adds no behavior to PathResolutionManager; the constructor only forwards the logger, the
 * lifetime and the two resolver sequences. The session constructs it with Lifetime.Eternal and
 * empty resolver lists.
 */
using System.Collections.Generic;
using Debugger.Common.PathResolution;
using JetBrains.Annotations;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace Mono.Debugging.Client.DummyDebugger
{
  public class DummyPathResolutionManager : PathResolutionManager
  {
    public DummyPathResolutionManager([NotNull] ILogger logger, Lifetime lifetime, 
      [NotNull] IEnumerable<ISymbolToUserPathResolver> symbolToUserPathResolvers, [NotNull] 
      IEnumerable<IUserPathToSymbolResolver> userPathToSymbolResolvers) : base(logger, lifetime, symbolToUserPathResolvers, userPathToSymbolResolvers)
    {
    }
  }
}
