// Replacement for JetBrains.Metadata's DebugInfoType: the kind of debug data read for a module.
namespace JetBrains.Metadata.Utils.PE.Directories
{
  public enum DebugInfoType
  {
    /// <summary>
    /// A Windows PDB; its imports are strings, not tokens.
    /// </summary>
    PDB,
    PortablePdb,
    EmbeddedPortablePdb,
    /// <summary>
    /// Debug data handed in by the IDE.
    /// </summary>
    DCMD
  }
}
