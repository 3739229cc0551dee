// Stand-in for what JetBrains.Util's ILogger.Trace() hands back: a logger bound to one level.
namespace JetBrains.Util
{
  public class LevelLogger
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
