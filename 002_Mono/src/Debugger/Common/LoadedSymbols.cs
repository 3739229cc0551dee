using JetBrains.Annotations;
using JetBrains.Metadata.Debug;

namespace Debugger.Common
{
  /// <summary>
  /// Symbols that a reader has loaded: the PDB they were read from and where they came from.
  /// </summary>
  public class LoadedSymbols
  {
    public LoadedSymbols([CanBeNull] string pdbPath, DebugDataOrigin origin)
    {
      PdbPath = pdbPath;
      Origin = origin;
    }

    [CanBeNull]
    public string PdbPath { get; }

    public DebugDataOrigin Origin { get; }
  }
}
