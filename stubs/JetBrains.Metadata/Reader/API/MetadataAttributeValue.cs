// Replacement for JetBrains.Metadata's MetadataAttributeValue: one custom attribute argument.
using JetBrains.Annotations;

namespace JetBrains.Metadata.Reader.API
{
  public struct MetadataAttributeValue
  {
    public MetadataAttributeValue([CanBeNull] IMetadataType type, [CanBeNull] object value)
    {
      Type = type;
      Value = value;
    }

    /// <summary>
    /// The argument's type as encoded (an enum type for an enum argument); null for no type.
    /// </summary>
    [CanBeNull]
    public IMetadataType Type { get; }

    /// <summary>
    /// A boxed primitive or string (an enum argument as its underlying value), an IMetadataType for a
    /// typeof argument, a MetadataAttributeValue[] for an array, or null.
    /// </summary>
    [CanBeNull]
    public object Value { get; }

    public override string ToString() => $"{Value}";
  }
}
