// Stand-in for JetBrains.Core's Unit: the one value of a type that carries no data.
namespace JetBrains.Core
{
  public sealed class Unit
  {
    public static readonly Unit Instance = new Unit();

    private Unit()
    {
    }
  }
}
