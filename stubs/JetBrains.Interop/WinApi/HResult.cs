// Stand-in for JetBrains.Interop.WinApi's HResult: HRESULT codes and the success test.
namespace JetBrains.Interop.WinApi
{
  public static class HResult
  {
    public const int CORDBG_E_BAD_THREAD_STATE = unchecked((int) 0x8013132D);

    /// <summary>
    /// True for success codes, which are not negative.
    /// </summary>
    public static bool SUCCEEDED(this int hr)
    {
      return hr >= 0;
    }
  }
}
