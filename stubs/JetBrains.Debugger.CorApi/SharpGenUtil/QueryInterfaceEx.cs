// Stand-in for JetBrains.Debugger.CorApi's query-interface helpers: asking a COM object for another
// of its interfaces.
using System;

namespace JetBrains.Debugger.CorApi.SharpGenUtil
{
  public static class QueryInterfaceEx
  {
    /// <summary>
    /// The object as T, or null when it does not implement T.
    /// </summary>
    public static T QI<T>(this object obj) where T : class
    {
      return obj as T;
    }

    public static bool Is<T>(this object obj) where T : class
    {
      return obj is T;
    }

    /// <summary>
    /// The object as T; throws when it does not implement T.
    /// </summary>
    public static T QIStrong<T>(this object obj) where T : class
    {
      return obj as T ?? throw new InvalidCastException($"{obj?.GetType().Name ?? "null"} does not implement {typeof(T).Name}");
    }
  }
}
