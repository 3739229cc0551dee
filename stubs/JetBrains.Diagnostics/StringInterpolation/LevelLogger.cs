// Stand-in for JetBrains.Diagnostics.StringInterpolation's logger bound to one level.
using JetBrains.Util;

namespace JetBrains.Diagnostics.StringInterpolation
{
  public sealed class LevelLogger
  {
    private readonly ILogger myLogger;
    private readonly LoggingLevel myLevel;

    public LevelLogger(ILogger logger, LoggingLevel level)
    {
      myLogger = logger;
      myLevel = level;
    }

    public void Log(string message)
    {
      myLogger.Log(myLevel, message);
    }
  }
}
