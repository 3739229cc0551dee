// In-memory stand-in for a JetBrains.Debugger.CorApi ICorDebugStringValue: a string object.
using JetBrains.Debugger.CorApi.ComInterop;

namespace JetBrains.Debugger.CorApi.InMemory
{
  public class CorDebugStringValue : CorDebugValue, ICorDebugStringValue
  {
    public CorDebugStringValue(string value, ICorDebugType type = null) : base(type)
    {
      Value = value;
    }

    public string Value { get; set; }

    public int GetLength(out uint length)
    {
      length = (uint) Value.Length;
      return S_OK;
    }
  }
}
