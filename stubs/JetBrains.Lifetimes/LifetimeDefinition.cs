// Stand-in for JetBrains.Lifetimes' LifetimeDefinition: makes a Lifetime and ends it.
using System;
using System.Threading;

namespace JetBrains.Lifetimes
{
  public class LifetimeDefinition : IDisposable
  {
    private readonly CancellationTokenSource mySource = new CancellationTokenSource();

    public LifetimeDefinition()
    {
      Lifetime = new Lifetime(mySource.Token);
    }

    public Lifetime Lifetime { get; }

    public void Terminate()
    {
      // Only cancels the token; the library's Terminate also runs the lifetime's termination
      // actions.
      mySource.Cancel();
    }

    public void Dispose()
    {
      Terminate();
    }
  }
}
