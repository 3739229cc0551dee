// In-memory stand-in for a JetBrains.Debugger.CorApi ICorDebugExceptionObjectValue: an exception
// object with the stack it was thrown from.
using System.Collections.Generic;
using JetBrains.Debugger.CorApi.ComInterop;

namespace JetBrains.Debugger.CorApi.InMemory
{
  public class CorDebugExceptionObjectValue : CorDebugObjectValue, ICorDebugExceptionObjectValue
  {
    public CorDebugExceptionObjectValue(ICorDebugType type) : base(type)
    {
    }

    /// <summary>
    /// Top frame first.
    /// </summary>
    public List<CorDebugExceptionObjectStackFrame> StackFrames { get; } = new List<CorDebugExceptionObjectStackFrame>();

    public int EnumerateExceptionCallStack(out ICorDebugExceptionObjectCallStackEnum callStackEnum)
    {
      callStackEnum = new CorDebugExceptionObjectCallStackEnum(StackFrames.ToArray());
      return S_OK;
    }
  }
}
