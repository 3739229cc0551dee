using System.Collections.Concurrent;
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.Impl;
using Mono.Debugger.Soft;
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Soft.SoftDebuggerAppDomainsInfo
{
  /// <summary>
  /// Keeps what the debugger knows of each module of the program.
  /// </summary>
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftAppDomainsManager
  {
    private readonly ConcurrentDictionary<ModuleMirror, SoftDebuggerModuleInfo> myModules =
      new ConcurrentDictionary<ModuleMirror, SoftDebuggerModuleInfo>();

    [Injected]
    public SoftDebuggerSession Session { get; protected internal set; }

    /// <summary>
    /// Reads the modules' metadata from their files, once a file.
    /// </summary>
    [NotNull]
    public MetadataLoader MetadataLoader { get; } = new MetadataLoader();

    [NotNull]
    public SoftDebuggerModuleInfo GetOrCreateModuleInfo([NotNull] ModuleMirror module)
    {
      return myModules.GetOrAdd(module, m => new SoftDebuggerModuleInfo(m, Session));
    }
  }
}
