// Stand-in for JetBrains.UI.Interop's HResultsEx: checks HRESULTs, throwing on failure codes.
using System.Runtime.InteropServices;

namespace JetBrains.UI.Interop
{
  public static class HResultsEx
  {
    /// <summary>
    /// Throws a COMException carrying hr when hr is a failure code.
    /// </summary>
    public static void AssertSucceeded(this int hr, string message = null)
    {
      if (hr < 0)
        throw new COMException(message ?? $"HRESULT 0x{hr:X8}", hr);
    }

    public static bool SUCCEEDED(this HResults hr)
    {
      return hr >= 0;
    }
  }
}
