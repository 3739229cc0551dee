// Stand-in for JetBrains.Util.Logging's Logger: hands out loggers that write WARN and more severe
// messages to standard error.
using System;

namespace JetBrains.Util.Logging
{
  public static class Logger
  {
    public static ILogger GetLogger<T>()
    {
      return GetLogger(typeof(T).FullName);
    }

    public static ILogger GetLogger(Type type)
    {
      return GetLogger(type.FullName);
    }

    public static ILogger GetLogger(string category)
    {
      return new ConsoleErrorLogger(category);
    }

    private class ConsoleErrorLogger : ILogger
    {
      public ConsoleErrorLogger(string category)
      {
        Category = category;
      }

      public string Category { get; }

      public bool IsEnabled(LoggingLevel level)
      {
        return level != LoggingLevel.OFF && level <= LoggingLevel.WARN;
      }

      public void Log(LoggingLevel level, string message, Exception exception = null)
      {
        if (IsEnabled(level))
          Console.Error.WriteLine($"{level} [{Category}] {message}{(exception == null ? "" : Environment.NewLine + exception)}");
      }
    }
  }
}
