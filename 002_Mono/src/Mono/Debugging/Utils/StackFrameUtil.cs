using System;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using JetBrains.Annotations;

namespace Mono.Debugging.Utils
{
  /// <summary>
  /// Extension predicates classifying a stack frame from its properties. The origin tests read
  /// FrameOrigin, and IsNative alone reads FrameKind, so a native frame can also match an origin
  /// test.
  /// </summary>
  public static class StackFrameUtil
  {
    [Obsolete("Use IsUserCode method")]
    public static bool IsInternal([NotNull] this IStackFrame frame) => frame.IsUserCode();

    public static bool IsUserCode([NotNull] this IStackFrame frame) =>
      frame.Properties.FrameOrigin == StackFrameOrigin.UserCode;
    
    public static bool IsNonUserCode([NotNull] this IStackFrame frame) => !frame.IsUserCode();

    public static bool IsExternal([NotNull] this IStackFrame frame) =>
      frame.Properties.FrameOrigin == StackFrameOrigin.External;

    public static bool IsDecompiled([NotNull] this IStackFrame frame) =>
      frame.Properties.FrameOrigin == StackFrameOrigin.Decompiled;

    public static bool IsNative([NotNull] this IStackFrame frame) =>
      frame.Properties.FrameKind == StackFrameKind.NativeFrame;
  }
}
