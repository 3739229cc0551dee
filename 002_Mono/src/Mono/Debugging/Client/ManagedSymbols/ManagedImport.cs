/*
 * Immutable import record: alias and namespace may be null, while the target type is required,
 * with NullType standing in when no type resolves.
 */
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Client.ManagedSymbols
{
  public class ManagedImport : IManagedImport
  {
    public string Alias { get; }
    public string TargetNamespace { get; }
    public IMetadataType TargetType { get; }

    public ManagedImport([CanBeNull] string alias, [CanBeNull] string targetNamespace, [NotNull] IMetadataType type)
    {
      Alias = alias;
      TargetNamespace = targetNamespace;
      TargetType = type;
    }
  }
}
