// Stand-in for a JetBrains.Collections.Viewable stack: a stack that reports each push and pop.
using System;
using System.Collections.Generic;
using JetBrains.Lifetimes;

namespace JetBrains.Collections.Viewable
{
  public class ViewableStack<T> : ISource<CollectionEvent<T>>
  {
    private readonly Stack<T> myItems = new Stack<T>();
    private readonly Signal<CollectionEvent<T>> myChange = new Signal<CollectionEvent<T>>();

    public int Count => myItems.Count;

    public void Advise(Lifetime lifetime, Action<CollectionEvent<T>> handler)
    {
      myChange.Advise(lifetime, handler);
    }

    public void Push(T item)
    {
      myItems.Push(item);
      myChange.Fire(new CollectionEvent<T>(AddUpdateRemove.Add, default, item));
    }

    public T Pop()
    {
      var item = myItems.Pop();
      myChange.Fire(new CollectionEvent<T>(AddUpdateRemove.Remove, item, default));
      return item;
    }

    /// <summary>
    /// The top item, or default when the stack is empty.
    /// </summary>
    public T Peek()
    {
      return myItems.Count > 0 ? myItems.Peek() : default;
    }
  }
}
