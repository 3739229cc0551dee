using System.Runtime.InteropServices;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.UI.Interop;
using Mono.Debugging.Win32.ThreadContexts.WOW64;
using Mono.Debugging.Win32.ThreadContexts.X64;

namespace Mono.Debugging.Win32.ThreadContexts
{
  /// <summary>
  /// Reads and writes the native contexts of the debugged process's threads, as x64 contexts, or
  /// as WOW64 ones for a 32-bit process. A failing call throws a COMException with its HRESULT.
  /// </summary>
  public class CorContextProcessor
  {
    public CorContextProcessor(bool is64Bit)
    {
      Is64Bit = is64Bit;
    }

    public bool Is64Bit { get; }

    private uint Size => (uint)(Is64Bit ? Marshal.SizeOf<Context64>() : Marshal.SizeOf<ContextWOW64>());

    /// <summary>
    /// The context of the stack walk's current frame.
    /// </summary>
    [NotNull]
    public IContext GetThreadContext([NotNull] ICorDebugStackWalk stackWalk, ContextFlagsMask flags)
    {
      var bytes = new byte[Size];
      stackWalk.GetContext(Flags(flags), Size, out _, bytes).AssertSucceeded();
      return FromBytes(bytes);
    }

    /// <summary>
    /// The context of the registers where the chain starts.
    /// </summary>
    [NotNull]
    public IContext GetThreadContext([NotNull] ICorDebugChain chain, ContextFlagsMask flags)
    {
      var bytes = new byte[Size];
      chain.GetRegisterSet(out var registers).AssertSucceeded();
      registers.GetThreadContext(Size, bytes).AssertSucceeded();
      return FromBytes(bytes);
    }

    [CanBeNull]
    public IContext GetThreadContext(uint threadId, [NotNull] ICorDebugProcess process, ContextFlagsMask flags)
    {
      var bytes = new byte[Size];
      process.GetThreadContext((int)threadId, Size, bytes).AssertSucceeded();
      return FromBytes(bytes);
    }

    public void SetThreadContext([NotNull] IContext context, uint threadId, [NotNull] ICorDebugProcess process)
    {
      process.SetThreadContext((int)threadId, Size, ToBytes(context)).AssertSucceeded();
    }

    private uint Flags(ContextFlagsMask flags) => (Is64Bit ? Context64.CONTEXT_AMD64 : ContextWOW64.CONTEXT_i386) | (uint)flags;

    private unsafe IContext FromBytes(byte[] bytes)
    {
      fixed (byte* pointer = bytes)
      {
        if (Is64Bit)
          return *(Context64*)pointer;
        return *(ContextWOW64*)pointer;
      }
    }

    [NotNull]
    public static unsafe byte[] ToBytes([NotNull] IContext context)
    {
      switch (context)
      {
        case Context64 context64:
          var bytes64 = new byte[sizeof(Context64)];
          fixed (byte* pointer = bytes64)
            *(Context64*)pointer = context64;
          return bytes64;
        default:
          var bytesWow64 = new byte[sizeof(ContextWOW64)];
          fixed (byte* pointer = bytesWow64)
            *(ContextWOW64*)pointer = (ContextWOW64)context;
          return bytesWow64;
      }
    }
  }
}
