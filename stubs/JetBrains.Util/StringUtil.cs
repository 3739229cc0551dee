// Stand-in for JetBrains.Util's StringUtil: shared string constants and formatting.
using System.Collections.Generic;

namespace JetBrains.Util
{
  public static class StringUtil
  {
    public static readonly HashSet<char> NEW_LINE_CHARACTERS = new HashSet<char> { '\r', '\n', '\u0085', '\u2028', '\u2029' };

    /// <summary>
    /// string.Format with the invariant culture.
    /// </summary>
    public static string FormatEx(this string format, params object[] args) =>
      string.Format(System.Globalization.CultureInfo.InvariantCulture, format, args);
  }
}
