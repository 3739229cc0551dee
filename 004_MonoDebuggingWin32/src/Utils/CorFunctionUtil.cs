using System.Collections.Generic;
using System.Linq;
using Debugger.Common;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.Metadata.IL;
using Mono.Debugging.Client.ManagedSymbols;

namespace Mono.Debugging.Win32.Utils
{
  public static class CorFunctionUtil
  {
    /// <summary>
    /// The function's IL instructions whose offsets are in [startIp, endIp).
    /// </summary>
    [NotNull]
    public static IEnumerable<Instruction> EnumerateILInstructions([NotNull] this ICorDebugFunction function, uint startIp, uint endIp)
    {
      return InstructionReader.Read(function.GetILCode()).Where(instruction => instruction.Offset >= startIp && instruction.Offset < endIp);
    }

    /// <summary>
    /// The thread's active IL frame and its method's symbols, null when it has none; throws when the
    /// thread isn't in managed code.
    /// </summary>
    public static (ICorDebugILFrame, IManagedSymbolMethod) GetActiveFrameInformation([NotNull] this ICorDebugThread thread,
      [NotNull] CorDebuggerSession session)
    {
      var frame = thread.GetActiveFrame().QIStrong<ICorDebugILFrame>();
      var function = frame.GetFunction();
      var symbols = session.AppDomainsManager.GetOrCreateModuleInfo(function.GetModule()).Symbols;
      var method = symbols.GetMethod(function.GetToken(), SymbolsSourceType.SequencePoints, false);
      return (frame, method);
    }
  }
}
