// Stand-in for JetBrains.Util's StringUtil: shared string constants.
using System.Collections.Generic;

namespace JetBrains.Util
{
  public static class StringUtil
  {
    public static readonly HashSet<char> NEW_LINE_CHARACTERS = new HashSet<char> { '\r', '\n', '\u0085', '\u2028', '\u2029' };
  }
}
