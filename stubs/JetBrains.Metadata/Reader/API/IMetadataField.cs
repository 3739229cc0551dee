// Replacement for JetBrains.Metadata's IMetadataField: a field definition.
using JetBrains.Annotations;

namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataField : IMetadataTypeMember, IMetadataAccessRights
  {
    /// <summary>
    /// As declared: a field of type T in List&lt;T&gt; gives T.
    /// </summary>
    IMetadataType Type { get; }

    bool IsLiteral { get; }

    /// <summary>
    /// The constant of a literal field, boxed in its declared (for an enum, underlying) type.
    /// </summary>
    [CanBeNull]
    object GetLiteralValue();
  }
}
