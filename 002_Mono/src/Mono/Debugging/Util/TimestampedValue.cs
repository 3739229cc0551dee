using System;

namespace Mono.Debugging.Util
{
  /// <summary>
  /// Container for a debugger value which should be recalculated when target is changed.
  /// </summary>
  /// <typeparam name="TValue">Type of the stored debugger value</typeparam>
  public class TimestampedValue<TValue> : TimestampedValue<TValue, int>
  {
    /// <summary>
    /// Timestamps are ints, so the target counts as unchanged only when two readings are equal.
    /// </summary>
    public TimestampedValue(Func<int> targetTimestampProvider,
      Func<TValue> valueFactory) : base(targetTimestampProvider,
      (i1, i2) => i1 == i2, valueFactory)
    {
    }
  }
}
