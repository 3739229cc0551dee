namespace Mono.Debugging.ModuleSymbols
{
  /// <summary>
  /// The module's own symbols, read from its PDB.
  /// </summary>
  public interface IInternalSymbolsReader : ISymbolsReader
  {
  }
}
