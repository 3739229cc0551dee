/*
 * Caches one CorModuleInfo per module of the process in a concurrent dictionary, built from the
 * module and the injected session the first time it is asked for.
 */
using System.Collections.Concurrent;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Win32.CorAppDomainsInfo
{
  /// <summary>
  /// What the session knows of the process's modules, each read once.
  /// </summary>
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorAppDomainsManager
  {
    private readonly ConcurrentDictionary<ICorDebugModule, CorModuleInfo> myModules =
      new ConcurrentDictionary<ICorDebugModule, CorModuleInfo>();

    [Injected]
    public CorDebuggerSession Session { get; protected internal set; }

    [NotNull]
    public CorModuleInfo GetOrCreateModuleInfo([NotNull] ICorDebugModule module)
    {
      // Under a race, GetOrAdd may run the factory more than once, but only one result is stored
      // and every caller gets that one.
      return myModules.GetOrAdd(module, m => new CorModuleInfo(m, Session));
    }

    [CanBeNull]
    public CorModuleInfo TryGetModuleInfo([CanBeNull] ICorDebugModule module)
    {
      // A null module gives null instead of reaching the dictionary, which rejects null keys.
      return module == null ? null : GetOrCreateModuleInfo(module);
    }
  }
}
