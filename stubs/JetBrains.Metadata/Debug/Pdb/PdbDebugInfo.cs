// Replacement for JetBrains.Metadata's debug directory entry of a binary: the PDB path it records.
using JetBrains.Annotations;

namespace JetBrains.Metadata.Debug.Pdb
{
  public class PdbDebugInfo
  {
    public PdbDebugInfo([CanBeNull] string pdbFile)
    {
      PdbFile = pdbFile;
    }

    /// <summary>
    /// As the compiler recorded it; may be relative.
    /// </summary>
    [CanBeNull]
    public string PdbFile { get; }
  }
}
