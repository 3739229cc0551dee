// Replacement for JetBrains.Metadata's IMetadataClassType: a class, struct, interface or enum type with
// the generic arguments it is instantiated with (none for a non-generic type or a definition).
using JetBrains.Annotations;

namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataClassType : IMetadataType
  {
    [NotNull]
    IMetadataTypeInfo Type { get; }

    [NotNull, ItemNotNull]
    IMetadataType[] Arguments { get; }
  }
}
