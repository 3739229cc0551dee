// Stand-in for JetBrains.Collections.Viewable's change event of a viewable collection.
namespace JetBrains.Collections.Viewable
{
  public readonly struct CollectionEvent<T>
  {
    public CollectionEvent(AddUpdateRemove kind, T oldValue, T newValue)
    {
      Kind = kind;
      OldValue = oldValue;
      NewValue = newValue;
    }

    public AddUpdateRemove Kind { get; }

    /// <summary>
    /// The removed or replaced item; default for Add.
    /// </summary>
    public T OldValue { get; }

    public T NewValue { get; }
  }
}
