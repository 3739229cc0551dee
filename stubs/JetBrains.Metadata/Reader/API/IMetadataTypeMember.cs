// Replacement for JetBrains.Metadata's IMetadataTypeMember: a field, property or method of a type.
using JetBrains.Annotations;

namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataTypeMember : IMetadataEntity
  {
    string Name { get; }

    [NotNull]
    IMetadataTypeInfo DeclaringType { get; }

    bool IsSpecialName { get; }
    bool IsRuntimeSpecialName { get; }
  }
}
