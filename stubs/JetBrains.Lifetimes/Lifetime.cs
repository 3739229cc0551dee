// Stand-in for JetBrains.Lifetimes' Lifetime: the scope that objects and handlers live in. Eternal
// never ends.
namespace JetBrains.Lifetimes
{
  public sealed class Lifetime
  {
    public static readonly Lifetime Eternal = new Lifetime();
  }
}
