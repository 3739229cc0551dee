/*
 * Describes one symbol import: an optional alias, an optional target namespace and a required
 * target type.
 */
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Client.ManagedSymbols
{
  public interface IManagedImport
  {
    [CanBeNull]
    string Alias { get; }

    [CanBeNull]
    string TargetNamespace { get; }

    [NotNull]
    IMetadataType TargetType { get; }
  }
}
