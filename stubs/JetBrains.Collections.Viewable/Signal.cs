// Stand-in for JetBrains.Collections.Viewable's Signal<T>: fires each value to the handlers advised
// on it.
using System;
using System.Collections.Generic;
using JetBrains.Lifetimes;

namespace JetBrains.Collections.Viewable
{
  public class Signal<T> : ISignal<T>
  {
    private readonly List<Action<T>> myHandlers = new List<Action<T>>();

    public void Advise(Lifetime lifetime, Action<T> handler)
    {
      lock (myHandlers)
        myHandlers.Add(handler);
    }

    public void Fire(T value)
    {
      Action<T>[] handlers;
      lock (myHandlers)
        handlers = myHandlers.ToArray();
      foreach (var handler in handlers)
        handler(value);
    }
  }
}
