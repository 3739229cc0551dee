using Debugger.Common;
using JetBrains.Annotations;
using Mono.Debugging.Soft.SoftDebuggerAppDomainsInfo;

namespace Mono.Debugging.Soft.Steppers
{
  public static class MonoStepHelper
  {
    /// <summary>
    /// The symbols a step reads for a module: the module's own, and the external ones too when
    /// external source debugging is on.
    /// </summary>
    public static SymbolsSourceType? GetSymbolsToRead([NotNull] SoftDebuggerSession session, [NotNull] SoftDebuggerModuleInfo module)
    {
      return session.Options.EnableExternalSourceDebug ? SymbolsSourceType.All : SymbolsSourceType.SequencePoints;
    }
  }
}
