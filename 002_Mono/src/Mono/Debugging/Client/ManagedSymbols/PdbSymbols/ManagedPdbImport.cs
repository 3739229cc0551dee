/*
 * Adapts a PDB import entry to IManagedImport, passing the alias and target namespace through. The
 * target type is always NullType.Instance.
 */
using JetBrains.Annotations;
using JetBrains.Metadata.Debug;
using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Client.ManagedSymbols.PdbSymbols
{
  public class ManagedPdbImport : IManagedImport
  {
    private readonly Import myImport;

    public ManagedPdbImport([NotNull] Import import) => myImport = import;

    public string Alias => myImport.Alias;

    public string TargetNamespace => myImport.TargetNamespace;

    /// <summary>
    /// Without the module's metadata no type is resolved.
    /// </summary>
    public IMetadataType TargetType => NullType.Instance;
  }
}
