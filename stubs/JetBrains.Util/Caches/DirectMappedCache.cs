// Stand-in for JetBrains.Util.Caches' DirectMappedCache: a fixed number of slots, each key kept in the
// slot its hash picks, so a newer key pushes out an older one that shares the slot.
using System;
using System.Collections.Generic;

namespace JetBrains.Util.Caches
{
  public class DirectMappedCache<TKey, TValue>
  {
    private readonly KeyValuePair<TKey, TValue>[] mySlots;
    private readonly bool[] myUsed;

    public DirectMappedCache(int size)
    {
      mySlots = new KeyValuePair<TKey, TValue>[size];
      myUsed = new bool[size];
    }

    public TValue GetOrCreate(TKey key, Func<TKey, TValue> create)
    {
      var index = (EqualityComparer<TKey>.Default.GetHashCode(key) & int.MaxValue) % mySlots.Length;
      lock (mySlots)
      {
        if (myUsed[index] && EqualityComparer<TKey>.Default.Equals(mySlots[index].Key, key))
          return mySlots[index].Value;
      }

      var value = create(key);
      lock (mySlots)
      {
        mySlots[index] = new KeyValuePair<TKey, TValue>(key, value);
        myUsed[index] = true;
      }

      return value;
    }
  }
}
