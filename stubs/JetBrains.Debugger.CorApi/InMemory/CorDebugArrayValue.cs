// In-memory stand-in for a JetBrains.Debugger.CorApi array value: an array type and its elements.
using System.Collections.Generic;
using JetBrains.Debugger.CorApi.ComInterop;

namespace JetBrains.Debugger.CorApi.InMemory
{
  public class CorDebugArrayValue : CorDebugValue
  {
    public CorDebugArrayValue(ICorDebugType type) : base(type)
    {
    }

    /// <summary>
    /// In index order; a multi-dimensional array is flattened row by row.
    /// </summary>
    public List<ICorDebugValue> Elements { get; } = new List<ICorDebugValue>();
  }
}
