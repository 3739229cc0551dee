/*
 * Chooses which kind of debug symbols may be loaded.
 */
namespace Mono.Debugging.Client.DebuggerOptions
{
  public enum DebugSymbolsKind
  {
    Any,
    PdbOnly,
    MdbOnly,
    RuntimeSymbols
  }
}
