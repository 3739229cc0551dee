// In-memory stand-in for a JetBrains.Debugger.CorApi ICorDebugReferenceValue: a reference to a value,
// or a null reference.
using JetBrains.Debugger.CorApi.ComInterop;

namespace JetBrains.Debugger.CorApi.InMemory
{
  public class CorDebugReferenceValue : CorDebugValue, ICorDebugReferenceValue
  {
    /// <summary>
    /// A null target makes a null reference; type is then the declared type, if known.
    /// </summary>
    public CorDebugReferenceValue(ICorDebugValue target, ICorDebugType type = null) : base(type)
    {
      Target = target;
    }

    public ICorDebugValue Target { get; set; }

    /// <summary>
    /// The type given, else the target's type.
    /// </summary>
    public override ICorDebugType Type
    {
      get => base.Type ?? Target?.GetExactType();
      set => base.Type = value;
    }

    public bool IsNull()
    {
      return Target == null;
    }

    public override ICorDebugExceptionObjectValue GetCorDebugExceptionObjectValue()
    {
      return Target?.GetCorDebugExceptionObjectValue();
    }
  }
}
