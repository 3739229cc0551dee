// Stand-in for JetBrains.Collections.Viewable's extension methods over ISource<T>.
using System;
using JetBrains.Lifetimes;

namespace JetBrains.Collections.Viewable
{
  public static class SourceEx
  {
    /// <summary>
    /// The handler gets only the first value fired after this call.
    /// </summary>
    public static void AdviseOnce<T>(this ISource<T> source, Lifetime lifetime, Action<T> handler)
    {
      var fired = 0;
      source.Advise(lifetime, value =>
      {
        if (System.Threading.Interlocked.Exchange(ref fired, 1) == 0)
          handler(value);
      });
    }
  }
}
