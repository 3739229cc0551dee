// Replacement for JetBrains.Metadata's IMetadataReturnValue: a method's return value.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataReturnValue
  {
    IMetadataType Type { get; }
  }
}
