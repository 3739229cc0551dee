/*
 * Wraps a raw debugger value so the interpreter can ask whether it is a reference and whether it
 * holds its default value.
 */
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.FullInterpreter;

namespace Mono.Debugging.Win32.Evaluation.NewGen.VirtualExecution.FullInterpreter
{
  public class CorRuntimeInterpreterValue : IInterpreterValue
  {
    /// <summary>
    /// Kept public so interpreter code can reach the underlying debugger value directly.
    /// </summary>
    public readonly ICorDebugValue CorDebugValue;

    public CorRuntimeInterpreterValue(ICorDebugValue corDebugValue)
    {
      CorDebugValue = corDebugValue;
    }

    public bool IsReferenceValue => CorDebugValue.Is<ICorDebugReferenceValue>();

    public bool IsDefault
    {
      get
      {
        if (IsReferenceValue)
        {
          // For a reference, the default value is null, so IsNull answers the question; if the
          // interface query returns null, execution continues past this block.
          var refValue = CorDebugValue.QI<ICorDebugReferenceValue>();
          if (refValue != null) return refValue.IsNull();
        }
        throw new System.NotImplementedException();
      }
    }
  }
}
