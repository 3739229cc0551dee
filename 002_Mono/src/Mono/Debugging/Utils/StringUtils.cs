/*
 * Shortens strings for log output and joins collections of them into a bounded, quoted,
 * comma-separated list.
 */
using System.Collections.Generic;
using System.Text;
using JetBrains.Util;

namespace Mono.Debugging.Utils
{
  public static class StringUtils
  {
    public static string LogFriendlyQuoted(this string str, int maxLength = 120, string truncationSuffix = "…")
    {
      return "“" + str.LogFriendly(maxLength, truncationSuffix) + "”";
    }

    public static string LogFriendly(this string str, int maxLength = 120, string truncationSuffix = "…")
    {
      for (int i = 0; i < str.Length; i++)
      {
        // Cuts at the first newline or at maxLength, whichever comes first. "abc\ndef" becomes
        // "abc…", while a single-line string of at most maxLength characters is returned unchanged
        // without the suffix.
        if (i == maxLength || StringUtil.NEW_LINE_CHARACTERS.Contains(str[i]))
        {
          return str.Substring(0, i) + truncationSuffix;
        }
      }

      return str;
    }

    public static void AppendLogFriendly<T>(this StringBuilder sb, IReadOnlyCollection<T> strs, int maxLength = 256, string truncationSuffix = "…")
    {
      var initialLength = sb.Length;
      var i = 0;
      foreach (var str in strs) 
      {
        if (i++ > 0) 
          sb.Append(", ");
        
        // Each item is shortened to 120 characters no matter what the maxLength parameter says;
        // maxLength here limits the whole list.
        sb.Append(str.ToString().LogFriendlyQuoted(120, truncationSuffix));
        
        // The limit is checked only after an item is appended, so the output can pass maxLength by
        // one item. The last item never gets the suffix because i then equals Count.
        if (sb.Length - initialLength > maxLength && i < strs.Count) 
        {
          sb.Append(truncationSuffix);
          return;
        }
      }
    }
  }
}
