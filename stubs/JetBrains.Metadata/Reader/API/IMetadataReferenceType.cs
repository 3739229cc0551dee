// Replacement for JetBrains.Metadata's IMetadataReferenceType: a by-ref type.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataReferenceType : IMetadataType
  {
    IMetadataType Type { get; }
  }
}
