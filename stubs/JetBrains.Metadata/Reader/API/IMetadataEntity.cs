// Replacement for JetBrains.Metadata's IMetadataEntity: something that carries custom attributes.
using JetBrains.Annotations;

namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataEntity
  {
    [NotNull, ItemNotNull]
    IMetadataCustomAttribute[] CustomAttributes { get; }

    /// <summary>
    /// By the attribute type's full name, e.g. "System.ObsoleteAttribute".
    /// </summary>
    bool HasCustomAttribute(string attributeName);
  }
}
