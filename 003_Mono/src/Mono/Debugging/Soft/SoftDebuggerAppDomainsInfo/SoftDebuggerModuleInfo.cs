using System;
using System.Collections.Generic;
using System.Linq;
using Debugger.Common.PathResolution;
using JetBrains.Annotations;
using JetBrains.Util;
using Mono.Debugger.Soft;
using Mono.Debugging.ModuleSymbols;
using Mono.Debugging.Soft.ModuleSymbols.Runtime;

namespace Mono.Debugging.Soft.SoftDebuggerAppDomainsInfo
{
  /// <summary>
  /// A module of the program: its symbols, and its loaded types filed by the short names of their
  /// source files.
  /// </summary>
  public class SoftDebuggerModuleInfo
  {
    private readonly object myLock = new object();
    private readonly Dictionary<ShortName, List<TypeMirror>> myTypes = new Dictionary<ShortName, List<TypeMirror>>();
    private readonly Lazy<IModuleSymbols> mySymbols;

    public SoftDebuggerModuleInfo([NotNull] ModuleMirror module, [NotNull] SoftDebuggerSession session)
    {
      Module = module;
      Session = session;
      // The module's PDB when there is one, else what the runtime knows of the module's sources.
      mySymbols = new Lazy<IModuleSymbols>(() => session.ModuleSymbols.GetOrCreate(
        FileSystemPath.TryParse(module.FullyQualifiedName), module.ModuleVersionId,
        () => new SoftRuntimeSymbolsReader(this, session.PathResolutionManager, true)));
    }

    [NotNull]
    public ModuleMirror Module { get; }

    [NotNull]
    public SoftDebuggerSession Session { get; }

    [NotNull]
    public IModuleSymbols Symbols => mySymbols.Value;

    public void AddType([NotNull] TypeMirror type)
    {
      lock (myLock)
      {
        foreach (var sourceFile in type.GetSourceFiles())
        {
          var types = myTypes.GetOrCreateValue(new ShortName(sourceFile), () => new List<TypeMirror>());
          if (!types.Contains(type))
            types.Add(type);
        }
      }
    }

    [NotNull]
    public IReadOnlyList<TypeMirror> GetTypes([NotNull] ShortName shortName)
    {
      lock (myLock)
        return myTypes.TryGetValue(shortName)?.ToArray() ?? EmptyArray<TypeMirror>.Instance;
    }
  }
}
