using System;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Metadata.Reader.Impl;
using JetBrains.Util;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.ModuleSymbols;

namespace Mono.Debugging.Win32.CorAppDomainsInfo
{
  /// <summary>
  /// A module of the process: its metadata and its symbols, read from the module's file.
  /// </summary>
  public class CorModuleInfo : IModuleInfo
  {
    private readonly Lazy<CorModuleMetadata> myMetadata;
    private readonly Lazy<IModuleSymbols> mySymbols;

    public CorModuleInfo([NotNull] ICorDebugModule module, [NotNull] CorDebuggerSession session)
    {
      Module = module;
      var path = FileSystemPath.TryParse(module.GetName());
      myMetadata = new Lazy<CorModuleMetadata>(() => path.ExistsFile ? new CorModuleMetadata(new MetadataLoader().LoadFrom(path.FullPath)) : null);
      mySymbols = new Lazy<IModuleSymbols>(() => session.ModuleSymbols.GetOrCreate(path, Metadata?.MetadataAssembly.Mvid ?? Guid.Empty));
    }

    [NotNull]
    public ICorDebugModule Module { get; }

    /// <summary>
    /// Null when the module's file can't be read.
    /// </summary>
    [CanBeNull]
    public CorModuleMetadata Metadata => myMetadata.Value;

    [NotNull]
    public IModuleSymbols Symbols => mySymbols.Value;
  }
}
