// In-memory stand-in for a JetBrains.Debugger.CorApi primitive value: an element type and a boxed
// value.
using JetBrains.Debugger.CorApi.ComInterop;

namespace JetBrains.Debugger.CorApi.InMemory
{
  public class CorDebugPrimitiveValue : CorDebugValue
  {
    public CorDebugPrimitiveValue(CorElementType elementType, object value, ICorDebugType type = null) : base(type)
    {
      ElementType = elementType;
      Value = value;
    }

    public CorElementType ElementType { get; }

    /// <summary>
    /// The value boxed as its CLR type, e.g. an int for ELEMENT_TYPE_I4.
    /// </summary>
    public object Value { get; set; }
  }
}
