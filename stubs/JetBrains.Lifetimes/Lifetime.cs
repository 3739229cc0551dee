// Stand-in for JetBrains.Lifetimes' Lifetime: the scope that objects and handlers live in. Eternal
// never ends; a LifetimeDefinition ends the lifetime it made.
using System.Threading;

namespace JetBrains.Lifetimes
{
  public sealed class Lifetime
  {
    public static readonly Lifetime Eternal = new Lifetime(CancellationToken.None);

    private readonly CancellationToken myToken;

    internal Lifetime(CancellationToken token)
    {
      myToken = token;
    }

    public bool IsAlive => !myToken.IsCancellationRequested;

    /// <summary>
    /// A token cancelled when the lifetime ends.
    /// </summary>
    public static implicit operator CancellationToken(Lifetime lifetime)
    {
      return lifetime.myToken;
    }
  }
}
