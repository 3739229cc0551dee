// Stand-in for JetBrains.Util's logging extension methods over ILogger.
using System;
using System.Diagnostics;

using JetBrains.Diagnostics;

namespace JetBrains.Util
{
  public static class ILoggerEx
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

    public static void LogException(this ILogger logger, Exception exception)
    {
      logger.Log(LoggingLevel.ERROR, exception.Message, exception);
    }

    public static void Error(this ILogger logger, Exception exception, string message)
    {
      logger.Log(LoggingLevel.ERROR, message, exception);
    }

    public static void Warn(this ILogger logger, string message)
    {
      logger.Log(LoggingLevel.WARN, message);
    }

    public static void Warn(this ILogger logger, Exception exception)
    {
      logger.Log(LoggingLevel.WARN, exception.Message, exception);
    }

    public static void Warn(this ILogger logger, string format, params object[] args)
    {
      logger.Log(LoggingLevel.WARN, string.Format(format, args));
    }

    public static void Warn(this ILogger logger, Exception exception, string message)
    {
      logger.Log(LoggingLevel.WARN, message, exception);
    }

    public static void Warn(this ILogger logger, Exception exception, ExceptionOrigin origin, string message)
    {
      logger.Log(LoggingLevel.WARN, message, exception);
    }

    public static void Verbose(this ILogger logger, string message)
    {
      logger.Log(LoggingLevel.VERBOSE, message);
    }

    public static void Trace(this ILogger logger, string message)
    {
      logger.Log(LoggingLevel.TRACE, message);
    }

    /// <summary>
    /// Null when the logger doesn't take trace messages, so <c>logger.Trace()?.Log(...)</c> builds no message then.
    /// </summary>
    public static JetBrains.Diagnostics.StringInterpolation.LevelLogger Trace(this ILogger logger)
    {
      return logger.WhenTrace();
    }

    /// <summary>
    /// A logger whose category is this one's followed by the given name.
    /// </summary>
    public static ILogger GetSublogger(this ILogger logger, string name)
    {
      return Logging.Logger.GetLogger(logger.Category + "." + name);
    }

    /// <summary>
    /// Logs at INFO how long the activity took when the returned cookie is disposed.
    /// </summary>
    public static IDisposable PerformanceCookie(this ILogger logger, string activity)
    {
      return new PerformanceCookieImpl(logger, activity);
    }

    private class PerformanceCookieImpl : IDisposable
    {
      private readonly ILogger myLogger;
      private readonly string myActivity;
      private readonly Stopwatch myStopwatch = Stopwatch.StartNew();

      public PerformanceCookieImpl(ILogger logger, string activity)
      {
        myLogger = logger;
        myActivity = activity;
      }

      public void Dispose()
      {
        myLogger.Info($"{myActivity} took {myStopwatch.ElapsedMilliseconds} ms");
      }
    }
  }
}
