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

    public static void CatchWarn(this ILogger logger, Action action)
    {
      try
      {
        action();
      }
      catch (Exception exception)
      {
        logger.Log(LoggingLevel.WARN, exception.Message, exception);
      }
    }

    public static void DoActivity(this ILogger logger, string activityName, string parameters, Action action)
    {
      var stopwatch = LocalStopwatch.StartNew();
      logger.Log(LoggingLevel.VERBOSE, $"{activityName}({parameters}) started");
      action();
      logger.Log(LoggingLevel.VERBOSE, $"{activityName}({parameters}) finished in {stopwatch.ElapsedMilliseconds}ms");
    }

    public static void Error(this ILogger logger, Exception exception)
    {
      logger.Log(LoggingLevel.ERROR, exception.Message, exception);
    }

    public static void Error(this ILogger logger, string message)
    {
      logger.Log(LoggingLevel.ERROR, message);
    }

    public static void Error(this ILogger logger, Exception exception, string message)
    {
      logger.Log(LoggingLevel.ERROR, message, exception);
    }

    public static void Warn(this ILogger logger, string message)
    {
      logger.Log(LoggingLevel.WARN, message);
    }

    public static void Warn(this ILogger logger, Exception exception, ExceptionOrigin origin, string message)
    {
      logger.Log(LoggingLevel.WARN, message, exception);
    }

    public static void Verbose(this ILogger logger, string message)
    {
      logger.Log(LoggingLevel.VERBOSE, message);
    }

    /// <summary>
    /// Null when the logger doesn't take trace messages, so <c>logger.Trace()?.Log(...)</c> builds no message then.
    /// </summary>
    public static LevelLogger Trace(this ILogger logger)
    {
      return logger.IsEnabled(LoggingLevel.TRACE) ? new LevelLogger(logger, LoggingLevel.TRACE) : null;
    }
  }
}
