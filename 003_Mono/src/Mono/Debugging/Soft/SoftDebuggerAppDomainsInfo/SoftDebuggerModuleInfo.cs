using System;
using System.Collections.Generic;
using System.Linq;
using Debugger.Common.PathResolution;
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using Mono.Debugger.Soft;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.ModuleSymbols;
using Mono.Debugging.Soft.ModuleSymbols.Runtime;

namespace Mono.Debugging.Soft.SoftDebuggerAppDomainsInfo
{
  /// <summary>
  /// A module of the program: its symbols, and its loaded types filed by the short names of their
  /// source files.
  /// </summary>
  public class SoftDebuggerModuleInfo : IModuleInfo
  {
    private readonly object myLock = new object();
    private readonly Dictionary<ShortName, List<TypeMirror>> myTypes = new Dictionary<ShortName, List<TypeMirror>>();
    private readonly Lazy<IModuleSymbols> mySymbols;
    private readonly Lazy<IMetadataAssemblyInternals> myMetadata;

    public SoftDebuggerModuleInfo([NotNull] ModuleMirror module, [NotNull] SoftDebuggerSession session)
    {
      Module = module;
      Session = session;
      // The module's PDB when there is one, else what the runtime knows of the module's sources.
      mySymbols = new Lazy<IModuleSymbols>(() => session.ModuleSymbols.GetOrCreate(
        FileSystemPath.TryParse(module.FullyQualifiedName), module.ModuleVersionId,
        () => new SoftRuntimeSymbolsReader(this, session.PathResolutionManager, true)));
      myMetadata = new Lazy<IMetadataAssemblyInternals>(() =>
        (IMetadataAssemblyInternals)session.AppDomainsManager.MetadataLoader.LoadFrom(module.FullyQualifiedName));
    }

    [NotNull]
    public ModuleMirror Module { get; }

    [NotNull]
    public SoftDebuggerSession Session { get; }

    [NotNull]
    public IModuleSymbols Symbols => mySymbols.Value;

    /// <summary>
    /// The module's metadata, read from its file.
    /// </summary>
    [NotNull]
    public IMetadataAssemblyInternals Metadata => myMetadata.Value;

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
