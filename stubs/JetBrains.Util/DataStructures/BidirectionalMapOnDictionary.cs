// Stand-in for JetBrains.Util.DataStructures' BidirectionalMapOnDictionary: a one-to-one map kept in two
// dictionaries, so either side finds the other.
using System.Collections.Generic;

namespace JetBrains.Util.DataStructures
{
  public class BidirectionalMapOnDictionary<TLeft, TRight>
  {
    private readonly Dictionary<TLeft, TRight> myLeftToRight = new Dictionary<TLeft, TRight>();
    private readonly Dictionary<TRight, TLeft> myRightToLeft = new Dictionary<TRight, TLeft>();

    public bool TryGetRightByLeft(TLeft left, out TRight right)
    {
      return myLeftToRight.TryGetValue(left, out right);
    }

    public void RemoveRight(TRight right)
    {
      if (myRightToLeft.TryGetValue(right, out var left))
      {
        myRightToLeft.Remove(right);
        myLeftToRight.Remove(left);
      }
    }
  }
}
