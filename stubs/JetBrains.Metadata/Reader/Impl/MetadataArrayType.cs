// Replacement for JetBrains.Metadata's array type.
using JetBrains.Metadata.Reader.API;

namespace JetBrains.Metadata.Reader.Impl
{
  public class MetadataArrayType : IMetadataArrayType
  {
    internal MetadataArrayType(IMetadataType elementType, uint rank)
    {
      ElementType = elementType;
      Rank = rank;
    }

    public IMetadataType ElementType { get; }
    public uint Rank { get; }
    public string FullName => ElementType.FullName + "[" + new string(',', (int) Rank - 1) + "]";
    public string AssemblyQualifiedName => ElementType.AssemblyQualifiedName.Insert(ElementType.FullName.Length, "[" + new string(',', (int) Rank - 1) + "]");
    public bool IsResolved => ElementType.IsResolved;
    public override bool Equals(object obj) => obj is MetadataArrayType other && Rank == other.Rank && ElementType.Equals(other.ElementType);
    public override int GetHashCode() => ElementType.GetHashCode() * 31 + (int) Rank;
    public override string ToString() => FullName;
  }
}
