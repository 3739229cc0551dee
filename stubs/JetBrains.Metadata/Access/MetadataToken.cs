// Replacement for JetBrains.Metadata's MetadataToken: a metadata token, its table in the high byte and
// its row in the low three bytes.
namespace JetBrains.Metadata.Access
{
  public struct MetadataToken : System.IEquatable<MetadataToken>
  {
    public static readonly MetadataToken Nil = new MetadataToken(0);

    public MetadataToken(uint value)
    {
      Value = value;
    }

    public uint Value { get; }

    /// <summary>
    /// The metadata table, e.g. 0x02 for TypeDef.
    /// </summary>
    public uint Table => Value >> 24;

    public uint Rid => Value & 0x00FFFFFF;

    public bool IsTypeRef => Table == 0x01;
    public bool IsTypeDef => Table == 0x02;
    public bool IsTypeSpec => Table == 0x1B;

    public static explicit operator MetadataToken(uint value) => new MetadataToken(value);

    public static bool operator ==(MetadataToken left, MetadataToken right) => left.Value == right.Value;
    public static bool operator !=(MetadataToken left, MetadataToken right) => left.Value != right.Value;

    public bool Equals(MetadataToken other) => Value == other.Value;
    public override bool Equals(object obj) => obj is MetadataToken other && Equals(other);
    public override int GetHashCode() => (int) Value;
    public override string ToString() => $"0x{Value:X8}";
  }
}
