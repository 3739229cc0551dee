// Stand-in for JetBrains.Debugger.CorApi's COR_ARRAY_LAYOUT: the layout of an array or string on
// the managed heap.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  /// <summary>
  /// Offsets are from the start of the object. The callers add the offsets to a ulong address and
  /// pass some as int, which sets the field types.
  /// </summary>
  public struct COR_ARRAY_LAYOUT
  {
    public COR_TYPEID componentID;
    public CorElementType componentType;
    public uint firstElementOffset;
    public int elementSize;
    public ushort countOffset;
    public int rankSize;
    public uint numRanks;
    public int rankOffset;
  }
}
