/*
 * Types that MetadataLiteTests read back: a generic class with a hidden field, explicit interface
 * properties, an array-of-generic field and a nested class, a byte enum, and an internal class
 * whose empty Main lets it compile as an exe.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Sample
{
  public interface IValue<T>
  {
    T Value { get; }
  }

  public class Box<T> : IValue<T>
  {
    public T Field;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Hidden;

    public T Item => Field;

    T IValue<T>.Value => Field;

    public T Or(T other) => other;

    public List<T>[] Lists;

    public class Nested
    {
    }
  }

  public class Answer : IValue<int>
  {
    public int Value => 1;

    /// <summary>
    /// The explicit implementation returns 42 and the public property 1, so the two getters stay
    /// distinct members.
    /// </summary>
    int IValue<int>.Value => 42;
  }

  public interface IPair<TFirst, TSecond>
  {
    TSecond Second { get; }
  }

  public class Pair<T> : IPair<T, string>
  {
    string IPair<T, string>.Second => "";
  }

  public enum Color : byte
  {
    Red = 1,
    Green = 2
  }

  internal class Internal
  {
    public static void Main()
    {
    }
  }
}
