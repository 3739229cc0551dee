// Stand-in for JetBrains.Util's Disposable: an IDisposable that runs an action once.
using System;
using System.Threading;

namespace JetBrains.Util
{
  public class Disposable : IDisposable
  {
    private Action myAction;

    private Disposable(Action action)
    {
      myAction = action;
    }

    public static IDisposable CreateAction(Action action) => new Disposable(action);

    public void Dispose()
    {
      Interlocked.Exchange(ref myAction, null)?.Invoke();
    }
  }
}
