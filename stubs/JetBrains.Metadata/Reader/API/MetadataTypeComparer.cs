// Replacement for JetBrains.Metadata's MetadataTypeComparer: equality of types by what they denote (the
// same definition with equal arguments, equal elements and ranks, the same type parameter).
using System.Collections.Generic;

namespace JetBrains.Metadata.Reader.API
{
  public class MetadataTypeComparer : IEqualityComparer<IMetadataType>
  {
    public static readonly MetadataTypeComparer Instance = new MetadataTypeComparer();

    public bool Equals(IMetadataType x, IMetadataType y) => ReferenceEquals(x, y) || x != null && x.Equals(y);

    public int GetHashCode(IMetadataType obj) => obj?.GetHashCode() ?? 0;
  }
}
