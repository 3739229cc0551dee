// Replacement for JetBrains.Metadata's IMetadataParameter: a method parameter.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataParameter
  {
    string Name { get; }

    IMetadataType Type { get; }
  }
}
