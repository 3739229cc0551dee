// Replacement for JetBrains.Metadata's MetadataUtil: the definition behind a type.
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;

namespace JetBrains.Metadata.Utils
{
  public static class MetadataUtil
  {
    /// <summary>
    /// The definition of a class type; null for arrays, pointers, by-refs and type parameters.
    /// </summary>
    [CanBeNull]
    public static IMetadataTypeInfo GetTypeInfoForMetadataType([CanBeNull] IMetadataType type) => (type as IMetadataClassType)?.Type;
  }
}
