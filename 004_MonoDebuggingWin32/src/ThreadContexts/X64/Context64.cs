using System.Runtime.InteropServices;

namespace Mono.Debugging.Win32.ThreadContexts.X64
{
  /// <summary>
  /// Windows' CONTEXT of an x64 thread, with the fields this code reads placed at their offsets.
  /// </summary>
  [StructLayout(LayoutKind.Explicit, Size = 0x4D0)]
  public struct Context64 : IContext
  {
    public const uint CONTEXT_AMD64 = 0x100000;

    [FieldOffset(0x30)] public uint ContextFlags;
    [FieldOffset(0x98)] public ulong Rsp;
    [FieldOffset(0xA0)] public ulong Rbp;
    [FieldOffset(0xF8)] public ulong Rip;

    public ulong GetIp() => Rip;

    public void SetIp(ulong ip) => Rip = ip;
  }
}
