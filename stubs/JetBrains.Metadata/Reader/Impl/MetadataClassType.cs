// Replacement for JetBrains.Metadata's class type: a type definition with generic arguments.
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;

namespace JetBrains.Metadata.Reader.Impl
{
  public class MetadataClassType : IMetadataClassType
  {
    internal MetadataClassType([NotNull] IMetadataTypeInfo type, [NotNull] IMetadataType[] arguments)
    {
      Type = type;
      Arguments = arguments;
    }

    public IMetadataTypeInfo Type { get; }
    public IMetadataType[] Arguments { get; }

    public string FullName => Arguments.Length == 0
      ? Type.FullyQualifiedName
      : Type.FullyQualifiedName + "[" + string.Join(",", Arguments.Select(argument => "[" + argument.AssemblyQualifiedName + "]")) + "]";

    public string AssemblyQualifiedName =>
      (Type.Assembly?.AssemblyName?.FullName ?? (Type as UnresolvedTypeInfo)?.AssemblyName?.FullName) is { } assemblyName ? FullName + ", " + assemblyName : FullName;

    public bool IsResolved => !(Type is UnresolvedTypeInfo);

    public override bool Equals(object obj) =>
      obj is MetadataClassType other && Type.Equals(other.Type) && Arguments.SequenceEqual(other.Arguments);

    public override int GetHashCode() => Arguments.Aggregate(Type.GetHashCode(), (hash, argument) => hash * 31 + argument.GetHashCode());
    public override string ToString() => FullName;
  }
}
