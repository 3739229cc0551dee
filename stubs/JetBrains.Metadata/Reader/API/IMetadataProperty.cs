// Replacement for JetBrains.Metadata's IMetadataProperty: a property definition.
using JetBrains.Annotations;

namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataProperty : IMetadataTypeMember
  {
    IMetadataType Type { get; }

    [CanBeNull]
    IMetadataMethod Getter { get; }

    [CanBeNull]
    IMetadataMethod Setter { get; }

    /// <summary>
    /// True for a property with parameters.
    /// </summary>
    bool IsIndexer();
  }
}
