namespace Mono.Debugging.Client
{
  /// <summary>
  /// Chooses which symbol sources are used. Only Any falls back between formats; the other values
  /// allow just the listed ones.
  /// </summary>
  public enum DebugSymbolsKind
  {
    /// <summary>
    /// Prefer PDB files, then MDB, then native symbols for .NET assemblies.
    /// Prefer DWARF for native modules.
    /// </summary>
    Any,
    
    /// <summary>
    /// PDB files for managed and native modules ONLY.
    /// </summary>
    PdbOnly,
    
    /// <summary>
    /// MDB files for managed and DWARF for native modules ONLY.
    /// </summary>
    MdbOnly,

    /// <summary>
    /// *ONLY* symbols which come from the runtime.
    /// </summary>
    RuntimeSymbols,

    /// <summary>
    /// Portable PDB files.
    /// </summary>
    PortablePdb
  }
}
