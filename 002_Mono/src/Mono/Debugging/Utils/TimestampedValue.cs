/*
 * Caches a value that stays valid while a timestamp source still returns the reading taken when
 * the value was built. Reads go through the base class cycle. After each creation, NewValueCreated
 * stores a fresh reading from the provider. Each validity check asks the comparer whether the
 * current reading still matches the stored one.
 */
using System;

namespace Mono.Debugging.Utils
{
  public class TimestampedValue<TValue, TTimestamp> : InvalidatableValue<TValue>
  {
    private readonly Func<TTimestamp> targetTimestampProvider;
    private readonly Func<TTimestamp, TTimestamp, bool> timestampComparer;
    private readonly Func<TValue> valueFactory;

    private TTimestamp timestamp;

    public TimestampedValue(Func<TTimestamp> targetTimestampProvider, Func<TTimestamp, TTimestamp, bool> timestampComparer, Func<TValue> valueFactory)
    {
      this.targetTimestampProvider = targetTimestampProvider;
      this.timestampComparer = timestampComparer;
      this.valueFactory = valueFactory;
    }

    protected override TValue CreateValue() => valueFactory();

    /// <summary>
    /// The cached value itself is not inspected; the comparer gets the current reading first and
    /// the stored one second.
    /// </summary>
    protected override bool IsValid(TValue value) => timestampComparer(targetTimestampProvider(), timestamp);

    /// <summary>
    /// The reading is taken after the factory has run, so a change made while the value is being
    /// built goes unnoticed.
    /// </summary>
    protected override void NewValueCreated(TValue newValue) => timestamp = targetTimestampProvider();
  }
  
  public class TimestampedValue<TValue> : TimestampedValue<TValue, int> 
  {
    /// <summary>
    /// For integer timestamps, such as change counters, the value is valid only while the counter
    /// equals the one seen at creation.
    /// </summary>
    public TimestampedValue(Func<int> targetTimestampProvider, Func<TValue> valueFactory) : base(targetTimestampProvider, (i1, i2) => i1 == i2, valueFactory)
    {
    }
  }
}
