/*
 * Caches a value, rebuilding it on read whenever it was never built, was reset, or fails a
 * validity check. The base class runs the get-check-create cycle. Subclasses supply creation,
 * validation and a hook run after each creation. The simple subclass passes these to delegates.
 */
using System;

namespace Mono.Debugging.Utils
{
  public abstract class InvalidatableValue<TValue> : IInvalidatableValue<TValue>
  {
    private TValue value;
    private bool initialized;

    public TValue Value
    {
      get
      {
        // The check runs on every read, so a validator that is slow or has side effects costs that
        // much each time.
        if (initialized && IsValid(value)) return value;

        value = CreateValue();
        // The hook runs before initialized is set, so a subclass can record state such as a
        // timestamp that the next validity check will read.
        NewValueCreated(value);
        initialized = true;
        return value;
      }
    }

    protected abstract TValue CreateValue();
    protected abstract bool IsValid(TValue value);

    protected abstract void NewValueCreated(TValue newValue);

    public bool IsValid() => initialized && IsValid(value);

    /// <summary>
    /// Only the flag is cleared; the old value stays referenced until the next read replaces it.
    /// </summary>
    public void Reset()
    {
      initialized = false;
    }
  }

  public class SimpleInvalidatableValue<TValue> : InvalidatableValue<TValue>
  {
    private readonly Func<TValue> myValueFactory;
    private readonly Func<TValue, bool> myValidator;

    public SimpleInvalidatableValue(Func<TValue> valueFactory, Func<TValue, bool> validator)
    {
      myValueFactory = valueFactory;
      myValidator = validator;
    }

    protected override TValue CreateValue()
    {
      return myValueFactory();
    }

    protected override bool IsValid(TValue value)
    {
      return myValidator(value);
    }

    protected override void NewValueCreated(TValue newValue) {}
  }
}
