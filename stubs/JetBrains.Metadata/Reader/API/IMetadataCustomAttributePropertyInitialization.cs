// Replacement for JetBrains.Metadata's IMetadataCustomAttributePropertyInitialization: a named property
// argument of a custom attribute.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataCustomAttributePropertyInitialization
  {
    IMetadataProperty Property { get; }

    MetadataAttributeValue Value { get; }
  }
}
