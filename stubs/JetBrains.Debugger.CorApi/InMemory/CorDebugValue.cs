// In-memory stand-in for a JetBrains.Debugger.CorApi ICorDebugValue: the base of the in-memory value
// kinds, holding the value's type.
using JetBrains.Debugger.CorApi.ComInterop;

namespace JetBrains.Debugger.CorApi.InMemory
{
  public abstract class CorDebugValue : CorDebugComObject, ICorDebugValue
  {
    protected CorDebugValue(ICorDebugType type)
    {
      Type = type;
    }

    public virtual ICorDebugType Type { get; set; }

    public ICorDebugType GetExactType()
    {
      return Type;
    }

    public int GetExactTypeSafe(out ICorDebugType type)
    {
      type = Type;
      return type != null ? S_OK : E_FAIL;
    }

    public virtual ICorDebugExceptionObjectValue GetCorDebugExceptionObjectValue()
    {
      return this as ICorDebugExceptionObjectValue;
    }
  }
}
