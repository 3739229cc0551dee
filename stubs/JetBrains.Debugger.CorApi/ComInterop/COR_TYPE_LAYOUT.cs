// Stand-in for JetBrains.Debugger.CorApi's COR_TYPE_LAYOUT: the layout of a type on the managed
// heap.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public struct COR_TYPE_LAYOUT
  {
    /// <summary>
    /// All zero for a type without a base type.
    /// </summary>
    public COR_TYPEID parentID;
    public uint numFields;
    /// <summary>
    /// Where a boxed value's data starts in its object.
    /// </summary>
    public uint boxOffset;
    public CorElementType type;
  }
}
