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

    /// <summary>
    /// Carries an attribute of one of the types, by their full names.
    /// </summary>
    public static bool HasAttributeOfTypes([NotNull] this IMetadataEntity entity, params System.Type[] attributeTypes)
    {
      foreach (var attributeType in attributeTypes)
      {
        if (entity.HasCustomAttribute(attributeType.FullName))
          return true;
      }
      return false;
    }

    public static bool IsComObject([NotNull] this IMetadataClassType type) => type.Type.IsImport;
  }
}
