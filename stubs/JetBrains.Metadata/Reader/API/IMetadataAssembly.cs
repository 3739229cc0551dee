// Replacement for JetBrains.Metadata's IMetadataAssembly: an assembly read from its file.
using System.Reflection;
using JetBrains.Annotations;
using JetBrains.Metadata.Access;

namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataAssembly
  {
    [CanBeNull]
    AssemblyName AssemblyName { get; }

    /// <summary>
    /// The file the assembly was read from.
    /// </summary>
    string Location { get; }

    /// <summary>
    /// The same assembly, through its token-level API.
    /// </summary>
    [NotNull]
    IMetadataAssemblyInternals Internals { get; }

    /// <summary>
    /// The version id of the assembly's module.
    /// </summary>
    System.Guid Mvid { get; }

    /// <summary>
    /// By CLR name ("N.Outer+Inner`1"), this assembly's types only; null when there is none.
    /// </summary>
    [CanBeNull]
    IMetadataTypeInfo GetTypeInfoFromQualifiedName(string qualifiedName, bool caseSensitive);

    /// <summary>
    /// A TypeDef, TypeRef or TypeSpec token; null when it names no resolvable type definition.
    /// </summary>
    [CanBeNull]
    IMetadataTypeInfo GetTypeInfoFromToken(MetadataToken token);

    /// <summary>
    /// A type of this assembly or of an assembly it references, by CLR name; NullType.Instance
    /// (IsResolved false) when there is none.
    /// </summary>
    [NotNull]
    IMetadataType GetTypeFromQualifiedName(string qualifiedName, bool caseSensitive);

    [NotNull, ItemNotNull]
    IMetadataTypeInfo[] GetTypes();

    /// <summary>
    /// The core library (mscorlib) this assembly was built against.
    /// </summary>
    [CanBeNull]
    IMetadataAssembly GetCorlib();
  }
}
