// Replacement for JetBrains.Metadata's UnresolvedTypeInfo: a type known only by its name (and maybe its
// assembly's name), read from no assembly. It has no members, bases or attributes.
using JetBrains.Annotations;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils;

namespace JetBrains.Metadata.Reader.Impl
{
  public class UnresolvedTypeInfo : IMetadataTypeInfo
  {
    /// <summary>
    /// <paramref name="fullyQualifiedName"/> is a CLR name, e.g. "N.Outer+Inner`1".
    /// </summary>
    public UnresolvedTypeInfo([NotNull] string fullyQualifiedName, [CanBeNull] AssemblyNameInfo assemblyName)
    {
      FullyQualifiedName = fullyQualifiedName;
      AssemblyName = assemblyName;
    }

    [CanBeNull]
    public AssemblyNameInfo AssemblyName { get; }

    public string FullyQualifiedName { get; }
    public string Name => FullyQualifiedName.Substring(FullyQualifiedName.LastIndexOfAny(new[] { '.', '+' }) + 1);

    public string Namespace
    {
      get
      {
        var outermost = FullyQualifiedName.Split('+')[0];
        return outermost.Contains(".") ? outermost.Substring(0, outermost.LastIndexOf('.')) : "";
      }
    }

    public IMetadataTypeInfo DeclaringType =>
      FullyQualifiedName.Contains("+") ? new UnresolvedTypeInfo(FullyQualifiedName.Substring(0, FullyQualifiedName.LastIndexOf('+')), AssemblyName) : null;

    public MetadataToken Token => MetadataToken.Nil;
    public IMetadataAssembly Assembly => null;
    public IMetadataGenericParameter[] TypeParameters => new IMetadataGenericParameter[0];
    public IMetadataClassType Base => null;
    public IMetadataClassType[] Interfaces => new IMetadataClassType[0];
    public IMetadataField[] GetFields() => new IMetadataField[0];
    public IMetadataProperty[] GetProperties() => new IMetadataProperty[0];
    public IMetadataMethod[] GetMethods() => new IMetadataMethod[0];
    public IMetadataTypeInfo[] GetNestedTypes() => new IMetadataTypeInfo[0];
    public IMetadataCustomAttribute[] CustomAttributes => new IMetadataCustomAttribute[0];
    public bool HasCustomAttribute(string attributeName) => false;
    public bool IsClass => false;
    public bool IsInterface => false;
    public bool IsValueType => false;
    public bool IsImport => false;
    public bool IsPublic => false;
    public bool IsNotPublic => false;
    public bool IsNestedPublic => false;
    public bool IsNestedPrivate => false;
    public bool IsNestedFamily => false;
    public bool IsNestedFamilyAndAssembly => false;
    public bool IsNestedFamilyOrAssembly => false;
    public bool IsNestedAssembly => false;
    public bool IsSpecialName => false;
    public bool IsRuntimeSpecialName => false;

    public override bool Equals(object obj) =>
      obj is UnresolvedTypeInfo other && FullyQualifiedName == other.FullyQualifiedName && AssemblyName?.Name == other.AssemblyName?.Name;

    public override int GetHashCode() => FullyQualifiedName.GetHashCode();
    public override string ToString() => FullyQualifiedName;
  }
}
