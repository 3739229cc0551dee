// Stand-in for JetBrains.Collections.Viewable's ISource<T>: something that reports values to the
// handlers advised on it.
using System;
using JetBrains.Lifetimes;

namespace JetBrains.Collections.Viewable
{
  public interface ISource<T>
  {
    void Advise(Lifetime lifetime, Action<T> handler);
  }
}
