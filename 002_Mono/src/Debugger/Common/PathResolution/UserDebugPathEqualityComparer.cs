using System.Collections.Generic;

namespace Debugger.Common.PathResolution
{
  /// <summary>
  /// User paths are equal when they name the same path.
  /// </summary>
  public class UserDebugPathEqualityComparer : IEqualityComparer<IUserDebugPath>
  {
    public static readonly UserDebugPathEqualityComparer Instance = new UserDebugPathEqualityComparer();

    public bool Equals(IUserDebugPath x, IUserDebugPath y)
    {
      return ReferenceEquals(x, y) || x != null && y != null && x.Path.Equals(y.Path);
    }

    public int GetHashCode(IUserDebugPath obj)
    {
      return obj.Path.GetHashCode();
    }
  }
}
