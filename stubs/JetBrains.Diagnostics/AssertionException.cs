// Stand-in for JetBrains.Diagnostics' AssertionException: a condition the code relies on does not
// hold.
using System;

namespace JetBrains.Diagnostics
{
  public class AssertionException : Exception
  {
    public AssertionException(string message) : base(message)
    {
    }
  }
}
