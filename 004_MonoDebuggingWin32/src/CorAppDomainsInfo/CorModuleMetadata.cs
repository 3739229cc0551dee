using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Win32.CorAppDomainsInfo
{
  /// <summary>
  /// The metadata of a module's file.
  /// </summary>
  public class CorModuleMetadata
  {
    public CorModuleMetadata([NotNull] IMetadataAssembly metadataAssembly)
    {
      MetadataAssembly = metadataAssembly;
    }

    [NotNull]
    public IMetadataAssembly MetadataAssembly { get; }
  }
}
