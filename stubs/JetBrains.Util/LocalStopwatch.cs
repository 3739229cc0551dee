// Stand-in for JetBrains.Util's LocalStopwatch: measures the time since it was started.
using System.Diagnostics;

namespace JetBrains.Util
{
  public struct LocalStopwatch
  {
    private readonly long myStartTimestamp;

    private LocalStopwatch(long startTimestamp)
    {
      myStartTimestamp = startTimestamp;
    }

    public static LocalStopwatch StartNew()
    {
      return new LocalStopwatch(Stopwatch.GetTimestamp());
    }

    public long ElapsedMilliseconds => (Stopwatch.GetTimestamp() - myStartTimestamp) * 1000 / Stopwatch.Frequency;
  }
}
