// Stand-in for JetBrains.Util's sequence helpers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace JetBrains.Util
{
  public static class EnumerableEx
  {
    public static T FirstNotNull<T>(this IEnumerable<T> source) where T : class
    {
      return source.FirstOrDefault(item => item != null);
    }

    public static IEnumerable<TResult> SelectNotNull<T, TResult>(this IEnumerable<T> source, Func<T, TResult> selector) where TResult : class
    {
      return source.Select(selector).Where(item => item != null);
    }

    public static IReadOnlyList<T> ToIReadOnlyList<T>(this IEnumerable<T> source)
    {
      return source.ToList();
    }

    /// <summary>
    /// The first item with the least key; default when the sequence is empty.
    /// </summary>
    public static T TakeMin<T, TKey>(this IEnumerable<T> source, Func<T, TKey> key) where TKey : IComparable<TKey>
    {
      var result = default(T);
      var min = default(TKey);
      var any = false;
      foreach (var item in source)
      {
        var itemKey = key(item);
        if (any && itemKey.CompareTo(min) >= 0)
          continue;
        result = item;
        min = itemKey;
        any = true;
      }

      return result;
    }

    public static bool IsEmpty<T>(this IReadOnlyCollection<T> source)
    {
      return source.Count == 0;
    }

    public static T[] WrapInArray<T>(this T item)
    {
      return new[] { item };
    }

    public static int IndexOf<T>(this T[] array, T item)
    {
      return Array.IndexOf(array, item);
    }
  }
}
