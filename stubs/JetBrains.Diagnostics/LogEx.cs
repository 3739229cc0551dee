// Stand-in for JetBrains.Diagnostics.StringInterpolation's level guards: the logger when the level is
// enabled, null otherwise, so `logger.WhenTrace()?.Log(...)` builds its message only when it is written.
using JetBrains.Util;

namespace JetBrains.Diagnostics.StringInterpolation
{
  public static class LoggerStringInterpolationEx
  {
    public static LevelLogger WhenTrace(this ILogger logger)
    {
      return logger.IsEnabled(LoggingLevel.TRACE) ? new LevelLogger(logger, LoggingLevel.TRACE) : null;
    }
  }
}
