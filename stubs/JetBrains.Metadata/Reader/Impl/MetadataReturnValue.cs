// Replacement for JetBrains.Metadata's return value: a method's return type.
using JetBrains.Metadata.Reader.API;

namespace JetBrains.Metadata.Reader.Impl
{
  public class MetadataReturnValue : IMetadataReturnValue
  {
    internal MetadataReturnValue(IMetadataType type)
    {
      Type = type;
    }

    public IMetadataType Type { get; }
  }
}
