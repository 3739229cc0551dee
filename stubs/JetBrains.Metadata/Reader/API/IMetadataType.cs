// Stand-in for JetBrains.Metadata's IMetadataType: a type as metadata names it.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataType
  {
  }
}
