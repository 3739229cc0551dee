// Stand-in for JetBrains.Util's EmptyList<T>: one shared, read-only empty list per element type.
using System.Collections.Generic;

namespace JetBrains.Util
{
  public static class EmptyList<T>
  {
    public static readonly IList<T> Instance = new T[0];
  }
}
