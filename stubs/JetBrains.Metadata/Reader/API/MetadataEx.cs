// Replacement for JetBrains.Metadata's extension methods on type definitions and methods.
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.Impl;

namespace JetBrains.Metadata.Reader.API
{
  public static class MetadataEx
  {
    /// <summary>
    /// The type with no generic arguments: for a generic type, its definition.
    /// </summary>
    [NotNull]
    public static IMetadataClassType ToClassType([NotNull] this IMetadataTypeInfo type) => new MetadataClassType(type, new IMetadataType[0]);

    public static bool IsGeneric([NotNull] this IMetadataMethod method) => method.TypeParameters.Length > 0;

    /// <summary>
    /// An instance (.ctor) or static (.cctor) constructor.
    /// </summary>
    public static bool IsConstructor([NotNull] this IMetadataMethod method) =>
      method.IsRuntimeSpecialName && (method.Name == ".ctor" || method.Name == ".cctor");

    public static bool IsComObject([NotNull] this IMetadataClassType type) => type.Type.IsImport;
  }
}
