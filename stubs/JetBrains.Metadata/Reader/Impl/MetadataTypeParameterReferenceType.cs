// Replacement for JetBrains.Metadata's reference to a type parameter.
using JetBrains.Metadata.Reader.API;

namespace JetBrains.Metadata.Reader.Impl
{
  public class MetadataTypeParameterReferenceType : IMetadataTypeParameterReferenceType
  {
    internal MetadataTypeParameterReferenceType(IMetadataGenericParameter typeParameter)
    {
      TypeParameter = typeParameter;
    }

    public IMetadataGenericParameter TypeParameter { get; }
    public string FullName => TypeParameter.Name;
    public string AssemblyQualifiedName => TypeParameter.Name;
    public bool IsResolved => true;
    public override bool Equals(object obj) => obj is MetadataTypeParameterReferenceType other && ReferenceEquals(TypeParameter, other.TypeParameter);
    public override int GetHashCode() => TypeParameter.GetHashCode();
    public override string ToString() => FullName;
  }
}
