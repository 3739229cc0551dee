// Stand-in for JetBrains.Diagnostics' Assertion: checks that throw when a condition the code relies
// on does not hold.
using System;

namespace JetBrains.Diagnostics
{
  public static class Assertion
  {
    public static void Require(bool condition, string message)
    {
      if (!condition)
        throw new InvalidOperationException(message);
    }

    /// <summary>
    /// Returns value; throws AssertionException when it is null.
    /// </summary>
    public static T NotNull<T>(this T value, string message = null) where T : class
    {
      return value ?? throw new AssertionException(message ?? $"{typeof(T).Name} is null");
    }

    public static T AssertNotNull<T>(this T value, string message) where T : class
    {
      return NotNull(value, message);
    }
  }
}
