// Stand-in for JetBrains.Util's EmptyList<T>: one shared, read-only empty list per element type.

namespace JetBrains.Util
{
  public static class EmptyList<T>
  {
    public static readonly T[] Instance = new T[0];
  }
}
