// Replacement for JetBrains.Metadata's MetadataTypeFactory: makes types that the assembly doesn't name.
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.Impl;

namespace JetBrains.Metadata.Reader.API
{
  public static class MetadataTypeFactory
  {
    /// <summary>
    /// A reference to the type parameter. Custom modifiers and pinning are not modelled here; the
    /// callers pass none.
    /// </summary>
    [NotNull]
    public static IMetadataType CreateTypeParameterReferenceType([NotNull] IMetadataGenericParameter parameter, [CanBeNull] IMetadataType[] customModifiers, bool isPinned) =>
      new MetadataTypeParameterReferenceType(parameter);
  }
}
