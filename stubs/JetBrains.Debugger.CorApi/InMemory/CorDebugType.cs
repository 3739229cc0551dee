// In-memory stand-in for a JetBrains.Debugger.CorApi ICorDebugType: a type name and element type.
using JetBrains.Debugger.CorApi.ComInterop;

namespace JetBrains.Debugger.CorApi.InMemory
{
  public class CorDebugType : CorDebugComObject, ICorDebugType
  {
    public CorDebugType(string name, CorElementType elementType)
    {
      Name = name;
      ElementType = elementType;
    }

    /// <summary>
    /// Full name in metadata form, e.g. "System.Collections.Generic.List`1".
    /// </summary>
    public string Name { get; }

    public CorElementType ElementType { get; }

    public override string ToString()
    {
      return Name;
    }
  }
}
