/*
 * Maps debug-data origins and external-code flags onto the frame origin shown for a stack frame.
 * Each enum value has a fixed target. Any value not listed throws ArgumentOutOfRangeException.
 */
using System;
using JetBrains.Metadata.Debug;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Utils
{
  public static class StackFrameOriginUtil
  {
    public static StackFrameOrigin ToFrameOrigin(this DebugDataOrigin debugDataOrigin)
    {
      switch (debugDataOrigin)
      {
        case DebugDataOrigin.NONE:
          // Having no special debug-data origin means the frame is treated as user code.
          return StackFrameOrigin.UserCode;
        case DebugDataOrigin.EXTERNAL:
          return StackFrameOrigin.External;
        case DebugDataOrigin.DECOMPILE:
          return StackFrameOrigin.Decompiled;
        default: throw new ArgumentOutOfRangeException(nameof(debugDataOrigin), debugDataOrigin, null);
      }
    }

    public static StackFrameOrigin ToFrameOrigin(this ExternalCodeInfo info)
    {
      switch (info)
      {
        case ExternalCodeInfo.UserCode:
        // An uncertain classification is treated as user code rather than external code.
        case ExternalCodeInfo.Unsure:
          return StackFrameOrigin.UserCode;
        case ExternalCodeInfo.ExternalCode:
          return StackFrameOrigin.External;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }
  }
}
