using System.Collections.Generic;

namespace Mono.Debugging.Win32.Threads
{
  /// <summary>
  /// Threads are the same when their ids are.
  /// </summary>
  public class CorThreadComparer : IEqualityComparer<ICorThread>
  {
    public static readonly CorThreadComparer Instance = new CorThreadComparer();

    public bool Equals(ICorThread x, ICorThread y) => x?.ThreadId == y?.ThreadId;

    public int GetHashCode(ICorThread obj) => (int)obj.ThreadId;
  }
}
