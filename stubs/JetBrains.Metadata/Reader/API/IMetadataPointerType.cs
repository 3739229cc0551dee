// Replacement for JetBrains.Metadata's IMetadataPointerType: an unmanaged pointer type.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataPointerType : IMetadataType
  {
    IMetadataType Type { get; }
  }
}
