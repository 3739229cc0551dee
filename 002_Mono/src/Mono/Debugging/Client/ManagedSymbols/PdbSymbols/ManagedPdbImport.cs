using JetBrains.Annotations;
using JetBrains.Metadata.Debug;

namespace Mono.Debugging.Client.ManagedSymbols.PdbSymbols
{
  public class ManagedPdbImport : IManagedImport
  {
    private readonly Import myImport;

    /// <summary>
    /// Exposes the metadata Import through IManagedImport.
    /// </summary>
    public ManagedPdbImport([NotNull] Import import) => myImport = import;

    public string TargetNamespace => myImport.TargetNamespace;
  }
}
