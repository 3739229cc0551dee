using JetBrains.Annotations;
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Win32.RuntimeEventProcessing
{
  /// <summary>
  /// Decides on the process's exception events; holds what tells user code from external code.
  /// </summary>
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorExceptionEventsProcessor
  {
    public CorExceptionEventsProcessor([NotNull] CorDebuggerSession session)
    {
      ExternalCodeInfoProvider = new CorExternalCodeInfoProvider(session);
    }

    [NotNull]
    public CorExternalCodeInfoProvider ExternalCodeInfoProvider { get; }
  }
}
