// Replacement for JetBrains.Metadata's named property argument of a custom attribute.
using JetBrains.Metadata.Reader.API;

namespace JetBrains.Metadata.Reader.Impl
{
  public class MetadataCustomAttributePropertyInitialization : IMetadataCustomAttributePropertyInitialization
  {
    internal MetadataCustomAttributePropertyInitialization(IMetadataProperty property, MetadataAttributeValue value)
    {
      Property = property;
      Value = value;
    }

    public IMetadataProperty Property { get; }
    public MetadataAttributeValue Value { get; }
  }
}
