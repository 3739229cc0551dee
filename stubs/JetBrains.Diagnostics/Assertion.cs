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
  }
}
