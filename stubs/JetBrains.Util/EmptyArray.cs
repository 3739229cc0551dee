// Stand-in for JetBrains.Util's EmptyArray<T>: one shared empty array per element type.
namespace JetBrains.Util
{
  public static class EmptyArray<T>
  {
    public static readonly T[] Instance = new T[0];
  }
}
