// In-memory stand-in for the COM object behind each JetBrains.Debugger.CorApi interface: the base of
// the in-memory classes.
using System;
using System.Threading;
using SharpGen.Runtime;

namespace JetBrains.Debugger.CorApi.InMemory
{
  /// <summary>
  /// Callers compare and null-check these objects as ComObject, which goes by native pointer. Each
  /// object gets its own made-up pointer, never dereferenced, so those comparisons go by identity.
  /// </summary>
  public abstract class CorDebugComObject : ComObject
  {
    protected const int S_OK = 0;
    protected const int S_FALSE = 1;
    protected const int E_FAIL = unchecked((int) 0x80004005);
    protected const int E_INVALIDARG = unchecked((int) 0x80070057);

    private static long ourLastPointer = 0x10000;

    protected CorDebugComObject() : base(new IntPtr(Interlocked.Increment(ref ourLastPointer)))
    {
    }

    /// <summary>
    /// There is no native object to release.
    /// </summary>
    protected override void DisposeCore(IntPtr nativePointer, bool disposing)
    {
    }
  }
}
