using System;

namespace Debugger.Common
{
  /// <summary>
  /// Which symbols of a module are read: its own (its PDB), those the IDE hands in, or both.
  /// </summary>
  [Flags]
  public enum SymbolsSourceType
  {
    Clr = 1,
    ExternalSourceDebug = 2,
    All = Clr | ExternalSourceDebug,
    Any = All,
    NoExternalSourceDebug = Clr,

    /// <summary>
    /// What a step reads unless it asks for external sources.
    /// </summary>
    SequencePoints = Clr
  }
}
