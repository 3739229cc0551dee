using System;

namespace Mono.Debugging.Win32.ThreadContexts
{
  /// <summary>
  /// Which registers of a CONTEXT to read or write, without the architecture's bit.
  /// </summary>
  [Flags]
  public enum ContextFlagsMask : uint
  {
    CONTEXT_CONTROL = 0x1,
    CONTEXT_ALL = 0x1F
  }
}
