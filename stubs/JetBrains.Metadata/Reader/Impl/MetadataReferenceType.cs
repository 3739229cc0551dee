// Replacement for JetBrains.Metadata's by-ref type.
using JetBrains.Metadata.Reader.API;

namespace JetBrains.Metadata.Reader.Impl
{
  public class MetadataReferenceType : IMetadataReferenceType
  {
    internal MetadataReferenceType(IMetadataType type)
    {
      Type = type;
    }

    public IMetadataType Type { get; }
    public string FullName => Type.FullName + "&";
    public string AssemblyQualifiedName => Type.AssemblyQualifiedName.Insert(Type.FullName.Length, "&");
    public bool IsResolved => Type.IsResolved;
    public override bool Equals(object obj) => obj is MetadataReferenceType other && Type.Equals(other.Type);
    public override int GetHashCode() => Type.GetHashCode() * 31 + 2;
    public override string ToString() => FullName;
  }
}
