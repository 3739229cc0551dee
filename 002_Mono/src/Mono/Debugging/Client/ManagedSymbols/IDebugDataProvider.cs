using System;
using JetBrains.Annotations;
using Debugger.Common.PathResolution;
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
  }
}
