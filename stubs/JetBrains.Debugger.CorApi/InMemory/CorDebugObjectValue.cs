// In-memory stand-in for a JetBrains.Debugger.CorApi object value: an instance of a class with named
// fields.
using System.Collections.Generic;
using JetBrains.Debugger.CorApi.ComInterop;

namespace JetBrains.Debugger.CorApi.InMemory
{
  public class CorDebugObjectValue : CorDebugValue
  {
    public CorDebugObjectValue(ICorDebugType type) : base(type)
    {
    }

    /// <summary>
    /// Field values by field name.
    /// </summary>
    public Dictionary<string, ICorDebugValue> Fields { get; } = new Dictionary<string, ICorDebugValue>();
  }
}
