// Replacement for JetBrains.Metadata's PdbParseLevel: how much of a PDB file to read.
namespace JetBrains.Metadata.Debug.Pdb
{
  public enum PdbParseLevel
  {
    /// <summary>
    /// Sequence points with the local scopes, import scopes and state-machine data.
    /// </summary>
    PdbExtraData
  }
}
