// Stand-in for JetBrains.Collections.Viewable's IReadonlyProperty<T>: a value that may not be set yet.
using JetBrains.Core;

namespace JetBrains.Collections.Viewable
{
  public interface IReadonlyProperty<T>
  {
    Maybe<T> Maybe { get; }
  }
}
