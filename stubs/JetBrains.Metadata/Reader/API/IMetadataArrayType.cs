// Replacement for JetBrains.Metadata's IMetadataArrayType: an array type.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataArrayType : IMetadataType
  {
    IMetadataType ElementType { get; }

    uint Rank { get; }
  }
}
