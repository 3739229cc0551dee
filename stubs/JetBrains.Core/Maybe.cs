// Stand-in for JetBrains.Core's Maybe<T>: a value or none.
namespace JetBrains.Core
{
  public struct Maybe<T>
  {
    public Maybe(T value)
    {
      Value = value;
      HasValue = true;
    }

    public bool HasValue { get; }

    public T Value { get; }
  }
}
