// Replacement for JetBrains.Metadata's pointer type: an unmanaged pointer.
using JetBrains.Metadata.Reader.API;

namespace JetBrains.Metadata.Reader.Impl
{
  public class MetadataPointerType : IMetadataPointerType
  {
    internal MetadataPointerType(IMetadataType type)
    {
      Type = type;
    }

    public IMetadataType Type { get; }
    public string FullName => Type.FullName + "*";
    public string AssemblyQualifiedName => Type.AssemblyQualifiedName.Insert(Type.FullName.Length, "*");
    public bool IsResolved => Type.IsResolved;
    public override bool Equals(object obj) => obj is MetadataPointerType other && Type.Equals(other.Type);
    public override int GetHashCode() => Type.GetHashCode() * 31 + 1;
    public override string ToString() => FullName;
  }
}
