// Replacement for JetBrains.Metadata's parsed PDB file: the debug data read from it.
using JetBrains.Annotations;

namespace JetBrains.Metadata.Debug.Pdb
{
  public class ParsedPdb
  {
    public ParsedPdb([NotNull] DebugData debugData)
    {
      DebugData = debugData;
    }

    [NotNull]
    public DebugData DebugData { get; }
  }
}
