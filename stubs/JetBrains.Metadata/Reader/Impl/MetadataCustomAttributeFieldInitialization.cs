// Replacement for JetBrains.Metadata's named field argument of a custom attribute.
using JetBrains.Metadata.Reader.API;

namespace JetBrains.Metadata.Reader.Impl
{
  public class MetadataCustomAttributeFieldInitialization : IMetadataCustomAttributeFieldInitialization
  {
    internal MetadataCustomAttributeFieldInitialization(IMetadataField field, MetadataAttributeValue value)
    {
      Field = field;
      Value = value;
    }

    public IMetadataField Field { get; }
    public MetadataAttributeValue Value { get; }
  }
}
