using System.Runtime.InteropServices;

namespace Mono.Debugging.Win32.ThreadContexts.WOW64
{
  /// <summary>
  /// Windows' WOW64_CONTEXT of a 32-bit thread on 64-bit Windows, with the fields this code reads
  /// placed at their offsets.
  /// </summary>
  [StructLayout(LayoutKind.Explicit, Size = 0x2CC)]
  public struct ContextWOW64 : IContext
  {
    public const uint CONTEXT_i386 = 0x10000;

    [FieldOffset(0x0)] public uint ContextFlags;
    [FieldOffset(0xB4)] public uint Ebp;
    [FieldOffset(0xB8)] public uint Eip;
    [FieldOffset(0xC4)] public uint Esp;

    public ulong GetIp() => Eip;

    public void SetIp(ulong ip) => Eip = (uint)ip;
  }
}
