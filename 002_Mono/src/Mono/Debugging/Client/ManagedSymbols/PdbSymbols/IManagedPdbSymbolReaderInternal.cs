using JetBrains.Annotations;
using JetBrains.Metadata.Utils.PE.Directories;
using JetBrains.Util.Caches;

using Microsoft.CodeAnalysis;

namespace Mono.Debugging.Client.ManagedSymbols.PdbSymbols
{
  /// <summary>
  /// Provide internal API of managed Pdb Symbol reader. Not expected to be used outside of C# core.
  /// </summary>
  public interface IManagedPdbSymbolReaderInternal : IManagedSymbolReaderInternal
  {
    /// <summary>
    /// Type of debugging data.
    /// </summary>
    DebugInfoType Type { get; }
    
    /// <summary>
    /// Common cache for all readers.
    /// </summary>
    [CanBeNull]
    DirectMappedCache<JetBrains.Metadata.Debug.ImportScope, System.Collections.Generic.IReadOnlyList<IManagedImport>> SharedCache { get; }
  }
}
