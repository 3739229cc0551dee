// Replacement for JetBrains.Metadata's IMetadataCustomAttribute: one applied custom attribute.
using JetBrains.Annotations;

namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataCustomAttribute
  {
    /// <summary>
    /// Null when the attribute's constructor can't be resolved.
    /// </summary>
    [CanBeNull]
    IMetadataMethod UsedConstructor { get; }

    MetadataAttributeValue[] ConstructorArguments { get; }

    IMetadataCustomAttributeFieldInitialization[] InitializedFields { get; }

    IMetadataCustomAttributePropertyInitialization[] InitializedProperties { get; }
  }
}
