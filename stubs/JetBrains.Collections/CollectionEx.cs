// Stand-in for JetBrains.Collections' extension methods: the collection members of newer .NET
// that .NET Framework lacks.
using System.Collections.Generic;

namespace JetBrains.Collections
{
  public static class CollectionEx
  {
    public static bool TryDequeue<T>(this Queue<T> queue, out T item)
    {
      if (queue.Count == 0)
      {
        item = default;
        return false;
      }
      item = queue.Dequeue();
      return true;
    }

    public static bool Remove<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, out TValue value)
    {
      return dictionary.TryGetValue(key, out value) && dictionary.Remove(key);
    }

    public static void Deconstruct<TKey, TValue>(this KeyValuePair<TKey, TValue> pair, out TKey key, out TValue value)
    {
      key = pair.Key;
      value = pair.Value;
    }
  }
}
