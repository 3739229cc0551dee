// Replacement for JetBrains.Metadata's reference to a type parameter (T of a type, or of a method).
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataTypeParameterReferenceType : IMetadataType
  {
    IMetadataGenericParameter TypeParameter { get; }
  }
}
