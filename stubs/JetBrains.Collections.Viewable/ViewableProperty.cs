// Stand-in for JetBrains.Collections.Viewable's ViewableProperty<T>: a value that reports each change.
using System.Collections.Generic;

namespace JetBrains.Collections.Viewable
{
  public class ViewableProperty<T>
  {
    private readonly Signal<T> myChange = new Signal<T>();
    private T myValue;

    public ViewableProperty(T value)
    {
      myValue = value;
    }

    /// <summary>
    /// Fires each new value that differs from the old one.
    /// </summary>
    public ISource<T> Change => myChange;

    public T Value
    {
      get => myValue;
      set
      {
        if (EqualityComparer<T>.Default.Equals(myValue, value))
          return;
        myValue = value;
        myChange.Fire(value);
      }
    }
  }
}
