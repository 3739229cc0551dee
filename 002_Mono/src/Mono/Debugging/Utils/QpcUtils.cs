/*
 * Converts between TimeSpan/DateTime ticks and Stopwatch (QPC) ticks, and from QPC ticks to
 * milliseconds, through one conversion factor computed once when the class is first used.
 */
using System;
using System.Diagnostics;

namespace Mono.Debugging.Utils
{
  public static class QpcUtils
  {
    /// <summary>
    /// DateTime ticks per Stopwatch tick; with Stopwatch.Frequency 1,000,000,000 it is 10,000,000 /
    /// 1,000,000,000 = 0.01, so one DateTime tick equals 100 QPC ticks.
    /// </summary>
    private static readonly double ourTickFrequency = CalculateTickFrequency();

    public static long ToQpcTicks(this TimeSpan timespan)
    {
      return DateTimeTicksToQpcTicks(timespan.Ticks);
    }

    public static long DateTimeTicksToQpcTicks(long datetimeTicks)
    {
      return (long) (datetimeTicks / ourTickFrequency);
    }

    public static long QpcTicksToDateTimeTicks(long qpcTicks)
    {
      return (long) (qpcTicks * ourTickFrequency);
    }

    public static double QpcTicksToMs(long qpcTicks)
    {
      // Uses Stopwatch.Frequency directly rather than ourTickFrequency, so it stays correct even
      // when the factor is forced to 1.
      return qpcTicks * 1000.0 / Stopwatch.Frequency;
    }

    private static double CalculateTickFrequency()
    {
      if (!Stopwatch.IsHighResolution)
      {
        // Without a high-resolution timer the two tick kinds are treated as the same unit, so the
        // conversions above return their input unchanged.
        return 1; // tick frequency == qpc frequency
      }

      return TimeSpan.TicksPerSecond / (double) Stopwatch.Frequency;
    }

  }
}
