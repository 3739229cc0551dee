// Replacement for MirrorEqualityComparer<T>, which Debian's Mono.Debugger.Soft lacks: the client keeps
// one mirror object per runtime object, so two mirrors are equal when they are the same object.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Mono.Debugger.Soft
{
  public sealed class MirrorEqualityComparer<T> : IEqualityComparer<T> where T : Mirror
  {
    public static readonly MirrorEqualityComparer<T> Instance = new MirrorEqualityComparer<T>();

    private MirrorEqualityComparer()
    {
    }

    public bool Equals(T x, T y)
    {
      return ReferenceEquals(x, y);
    }

    public int GetHashCode(T obj)
    {
      return RuntimeHelpers.GetHashCode(obj);
    }
  }
}
