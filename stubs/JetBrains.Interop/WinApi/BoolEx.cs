// Stand-in for JetBrains.Interop.WinApi's conversions between Win32 BOOL values and bool.
namespace JetBrains.Interop.WinApi
{
  public static class BoolEx
  {
    /// <summary>
    /// Any nonzero BOOL is true.
    /// </summary>
    public static bool ToBool(this int value) => value != 0;

    public static bool ToBool(this uint value) => value != 0;

    public static int ToInt(this bool value) => value ? 1 : 0;
  }
}
