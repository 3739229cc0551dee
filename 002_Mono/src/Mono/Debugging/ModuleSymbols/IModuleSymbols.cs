namespace Mono.Debugging.ModuleSymbols
{
  /// <summary>
  /// The symbols of a module, whose external symbols the user can put before its own.
  /// </summary>
  public interface IModuleSymbols : IReadonlyModuleSymbols
  {
    void PromoteExternalSymbols();

    void DemoteExternalSymbols();
  }
}
