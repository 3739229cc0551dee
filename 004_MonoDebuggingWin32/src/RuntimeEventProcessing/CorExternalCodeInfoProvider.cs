using Debugger.Common;
using JetBrains.Annotations;
using Mono.Debugging.Client;
using Mono.Debugging.Win32.Frames;

namespace Mono.Debugging.Win32.RuntimeEventProcessing
{
  /// <summary>
  /// Tells the user's code from external code: a frame is the user's when its method has sequence
  /// points in its module's own symbols.
  /// </summary>
  public class CorExternalCodeInfoProvider
  {
    private readonly CorDebuggerSession mySession;

    public CorExternalCodeInfoProvider([NotNull] CorDebuggerSession session)
    {
      mySession = session;
    }

    public ExternalCodeInfo GetFrameInfo([CanBeNull] ICorFrame frame)
    {
      var function = frame?.GetFunctionSafe();
      if (function == null)
        return ExternalCodeInfo.Unsure;
      var symbols = mySession.AppDomainsManager.GetOrCreateModuleInfo(function.GetModule()).Symbols;
      var method = symbols.GetMethod(function.GetToken(), SymbolsSourceType.NoExternalSourceDebug, false);
      return method != null && method.SequencePoints.Length > 0 ? ExternalCodeInfo.UserCode : ExternalCodeInfo.ExternalCode;
    }
  }
}
