// Replacement for JetBrains.Metadata's DebugDataOrigin: where debug data came from.
namespace JetBrains.Metadata.Debug
{
  public enum DebugDataOrigin
  {
    /// <summary>
    /// The module's own symbols, for the user's source files.
    /// </summary>
    NONE,

    /// <summary>
    /// Symbols for sources from outside the user's solution.
    /// </summary>
    EXTERNAL,

    /// <summary>
    /// Symbols for sources made by decompiling the module.
    /// </summary>
    DECOMPILE
  }
}
