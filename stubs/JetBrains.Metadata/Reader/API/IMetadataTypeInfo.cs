// Replacement for JetBrains.Metadata's IMetadataTypeInfo: a type definition as the assembly declares it.
using JetBrains.Annotations;
using JetBrains.Metadata.Access;

namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataTypeInfo : IMetadataEntity
  {
    /// <summary>
    /// The name without namespace and declaring type, e.g. "List`1".
    /// </summary>
    string Name { get; }

    /// <summary>
    /// The CLR name, e.g. "System.Collections.Generic.List`1" or "N.Outer+Inner".
    /// </summary>
    string FullyQualifiedName { get; }

    string Namespace { get; }

    MetadataToken Token { get; }

    /// <summary>
    /// Null for a type known only by name (UnresolvedTypeInfo).
    /// </summary>
    [CanBeNull]
    IMetadataAssembly Assembly { get; }

    [CanBeNull]
    IMetadataTypeInfo DeclaringType { get; }

    [NotNull, ItemNotNull]
    IMetadataGenericParameter[] TypeParameters { get; }

    /// <summary>
    /// Null for System.Object, interfaces and unresolved bases.
    /// </summary>
    [CanBeNull]
    IMetadataClassType Base { get; }

    [NotNull, ItemNotNull]
    IMetadataClassType[] Interfaces { get; }

    [NotNull, ItemNotNull]
    IMetadataField[] GetFields();

    [NotNull, ItemNotNull]
    IMetadataProperty[] GetProperties();

    [NotNull, ItemNotNull]
    IMetadataMethod[] GetMethods();

    [NotNull, ItemNotNull]
    IMetadataTypeInfo[] GetNestedTypes();

    bool IsClass { get; }
    bool IsInterface { get; }
    bool IsValueType { get; }

    /// <summary>
    /// A COM import (ComImport).
    /// </summary>
    bool IsImport { get; }

    /// <summary>
    /// Top-level public; see IsNestedPublic for nested types.
    /// </summary>
    bool IsPublic { get; }

    /// <summary>
    /// Top-level internal.
    /// </summary>
    bool IsNotPublic { get; }

    bool IsNestedPublic { get; }
    bool IsNestedPrivate { get; }
    bool IsNestedFamily { get; }
    bool IsNestedFamilyAndAssembly { get; }
    bool IsNestedFamilyOrAssembly { get; }
    bool IsNestedAssembly { get; }
    bool IsSpecialName { get; }
    bool IsRuntimeSpecialName { get; }
  }
}
