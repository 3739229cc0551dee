// Stand-in for JetBrains.Collections.Viewable's ISignal<T>: a source that can be fired.
namespace JetBrains.Collections.Viewable
{
  public interface ISignal<T> : ISource<T>
  {
    void Fire(T value);
  }
}
