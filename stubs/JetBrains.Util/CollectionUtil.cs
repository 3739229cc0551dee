// Stand-in for JetBrains.Util's collection helpers.
using System.Collections.Generic;

namespace JetBrains.Util
{
  public static class CollectionUtil
  {
    public static T[] ToArray<T>(this ICollection<T> collection)
    {
      var result = new T[collection.Count];
      collection.CopyTo(result, 0);
      return result;
    }

    public static bool IsEmpty<T>(this IReadOnlyCollection<T> collection)
    {
      return collection.Count == 0;
    }
  }
}
