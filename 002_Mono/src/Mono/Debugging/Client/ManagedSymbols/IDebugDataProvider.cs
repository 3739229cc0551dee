using System;
using JetBrains.Annotations;
using Debugger.Common.PathResolution;
using JetBrains.Metadata.Debug;
using JetBrains.Util;

namespace Mono.Debugging.Client.ManagedSymbols
{
  /// <summary>
  /// Finds symbol readers and documents per module, keyed by module path or MVID.
  /// </summary>
  public interface IDebugDataProvider
  {
    [CanBeNull]
    IManagedSymbolReader GetSymbolReader([NotNull] FileSystemPath modulePath, Guid mvid, bool canGetInfoFromHost);

    [CanBeNull]
    FileSystemPath TryGetModulePath(Guid mvid);

    [CanBeNull]
    Tuple<IManagedSymbolDocument, Guid> GetDocumentAndMvid(IUserDebugPath userPath, bool canGetInfoFromHost);

    /// <summary>
    /// The method from the IDE's debug data for the module; null for a module the provider doesn't
    /// know.
    /// </summary>
    ExternalSymbol<DebugMethod>? GetMethod(Guid mvid, uint token, ExternalSymbols symbols);

    ExternalSymbol<DebugDocument>? GetDocument([NotNull] IUserDebugPath userPath, ExternalSymbols symbols);
  }
}
