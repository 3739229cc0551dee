// Stand-in for JetBrains.Interop.WinApi's WinError: Win32 error codes.
namespace JetBrains.Interop.WinApi
{
  public static class WinError
  {
    public const int ERROR_ACCESS_DENIED = 5;
  }
}
