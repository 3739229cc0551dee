// Stand-in for JetBrains.Util's collection helpers.
using System;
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

    public static TValue GetOrCreateValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TValue> create)
    {
      if (!dictionary.TryGetValue(key, out var value))
        dictionary[key] = value = create();
      return value;
    }

    /// <summary>
    /// The value of the key, or the type's default when the key is missing.
    /// </summary>
    public static TValue TryGetValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
    {
      return dictionary.TryGetValue(key, out var value) ? value : default;
    }

    public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
    {
      return dictionary.TryGetValue(key);
    }
  }
}
