/*
 * Treats two imports as equal when alias, namespace and target type all match, with types compared
 * through MetadataTypeComparer.
 */
using System.Collections.Generic;
using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Client.ManagedSymbols
{
  public class ManagedImportComparer : IEqualityComparer<IManagedImport>
  {
    public static ManagedImportComparer Instance = new ManagedImportComparer();

    public bool Equals(IManagedImport x, IManagedImport y)
    {
      if (ReferenceEquals(x, y))
        return true;

      if (x == null || y == null)
        return false;

      return x.Alias == y.Alias && MetadataTypeComparer.Instance.Equals(x.TargetType, y.TargetType) && x.TargetNamespace == y.TargetNamespace;
    }

    public int GetHashCode(IManagedImport obj)
    {
      unchecked
      {
        var hash = 0;
        // Null strings and unresolved types add nothing to the hash; with only an alias set, the
        // result is just the alias's hash, since 0 * 31 ^ h is h.
        if (obj.Alias != null)
          hash = (hash * 31) ^ obj.Alias.GetHashCode();

        if (obj.TargetNamespace != null)
          hash = (hash * 31) ^ obj.TargetNamespace.GetHashCode();

        if (obj.TargetType.IsResolved)
          hash = (hash * 31) ^ MetadataTypeComparer.Instance.GetHashCode(obj.TargetType);

        return hash;
      }
    }
  }
}
