// Stand-in for JetBrains.Util's ILogger: a named log that takes messages at a level.
using System;

namespace JetBrains.Util
{
  public interface ILogger
  {
    string Category { get; }

    bool IsEnabled(LoggingLevel level);

    void Log(LoggingLevel level, string message, Exception exception = null);
  }
}
