/*
 * Extends the debug data provider in three ways. It adds asynchronous lookups of extended debug
 * data, by module token or by user path. It adds a cache-only lookup that may return null. It
 * returns an internal PDB reader for data already obtained.
 */
using System.Threading.Tasks;
using Debugger.Common.PathResolution;
using JetBrains.Annotations;
using JetBrains.Metadata.Debug;
using JetBrains.Util;
using Mono.Debugging.Client.ManagedSymbols.PdbSymbols;

namespace Mono.Debugging.Client.ManagedSymbols
{
  public interface IDebugDataProviderInternal : IDebugDataProvider
  {
    Task<ExtendedDebugData> GetTypeDebugInfoForToken([NotNull] FileSystemPath modulePath, uint token);

    Task<ExtendedDebugData> GetTypeDebugInfoForDocument([NotNull] IUserDebugPath userPath);

    [CanBeNull]
    ExtendedDebugData GetDebugDataForDocumentFromCache([NotNull] IUserDebugPath userPath);

    [NotNull]
    IManagedPdbSymbolReaderInternal GetInternalReader([NotNull] ExtendedDebugData data);
  }
}
