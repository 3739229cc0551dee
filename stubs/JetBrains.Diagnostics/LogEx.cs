// Stand-in for JetBrains.Diagnostics' level guards over a logger: the logger bound to the level when
// that level is enabled, null otherwise, so `logger.WhenTrace()?.Log(...)` builds its message only
// when it is written.
using JetBrains.Diagnostics.StringInterpolation;
using JetBrains.Util;

namespace JetBrains.Diagnostics
{
  public static class LogEx
  {
    public static LevelLogger WhenTrace(this ILogger logger)
    {
      return logger.IsEnabled(LoggingLevel.TRACE) ? new LevelLogger(logger, LoggingLevel.TRACE) : null;
    }
  }
}
