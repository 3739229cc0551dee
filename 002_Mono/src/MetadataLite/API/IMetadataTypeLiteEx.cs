using System.Collections.Generic;
using JetBrains.Annotations;

namespace MetadataLite.API
{
  public static class IMetadataTypeLiteEx
  {
    /// <summary>
    /// Every base type, nearest first, then every interface the type or its bases implement,
    /// interfaces' own interfaces included; each once. The type itself is not listed.
    /// </summary>
    [NotNull, ItemNotNull]
    public static IReadOnlyList<IMetadataTypeLite> GetBaseTypesAndInterfacesRecursively([NotNull] this IMetadataTypeLite type)
    {
      var seen = new HashSet<IMetadataTypeLite>();
      var result = new List<IMetadataTypeLite>();
      for (var baseType = type.BaseType; baseType != null; baseType = baseType.BaseType)
      {
        if (seen.Add(baseType))
          result.Add(baseType);
      }

      var pending = new Queue<IMetadataTypeLite>(result);
      pending.Enqueue(type);
      while (pending.Count > 0)
      {
        foreach (var @interface in pending.Dequeue().ImplementedInterfaces)
        {
          if (seen.Add(@interface))
          {
            result.Add(@interface);
            pending.Enqueue(@interface);
          }
        }
      }

      return result;
    }
  }
}
