using Debugger.Common;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Client.ManagedSymbols;
using Mono.Debugging.ModuleSymbols;
using Mono.Debugging.Win32.Frames;

namespace Mono.Debugging.Win32.Utils
{
  /// <summary>
  /// Where a frame is in its method's source.
  /// </summary>
  public static class FrameUtil
  {
    /// <summary>
    /// The IL offset of an IL frame; 0 for other frames.
    /// </summary>
    public static uint GetILOffset([NotNull] this ICorDebugFrame frame)
    {
      var ilFrame = frame.QI<ICorDebugILFrame>();
      return ilFrame == null ? 0 : ilFrame.GetIPAndMappingResult().Item1;
    }

    /// <summary>
    /// The sequence point of the frame's IL offset in its method's symbols; null without symbols.
    /// </summary>
    [CanBeNull]
    public static IManagedSequencePoint GetSequencePoint([NotNull] ICorFrame frame, [CanBeNull] IReadonlyModuleSymbols symbols,
      SymbolsSourceType sourceType, bool canGetInfoFromHost)
    {
      var function = frame.GetFunctionSafe();
      var method = function == null ? null : symbols?.GetMethod(function.GetToken(), sourceType, canGetInfoFromHost);
      return method?.GetCurrentSequencePoint(frame.CorDebugFrame.GetILOffset());
    }
  }
}
