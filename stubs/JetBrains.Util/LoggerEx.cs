// Stand-in for JetBrains.Util's logging extension methods over ILogger.
using System;

namespace JetBrains.Util
{
  public static class LoggerEx
  {
    public static void Info(this ILogger logger, string message)
    {
      logger.Log(LoggingLevel.INFO, message);
    }

    public static void Error(this ILogger logger, Exception exception)
    {
      logger.Log(LoggingLevel.ERROR, exception.Message, exception);
    }
  }
}
