// Replacement for JetBrains.Metadata's IMetadataCustomAttributeFieldInitialization: a named field
// argument of a custom attribute.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataCustomAttributeFieldInitialization
  {
    IMetadataField Field { get; }

    MetadataAttributeValue Value { get; }
  }
}
