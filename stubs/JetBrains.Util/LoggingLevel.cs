// Stand-in for JetBrains.Util's LoggingLevel: lower values are more severe.
namespace JetBrains.Util
{
  public enum LoggingLevel
  {
    OFF,
    FATAL,
    ERROR,
    WARN,
    INFO,
    VERBOSE,
    TRACE
  }
}
