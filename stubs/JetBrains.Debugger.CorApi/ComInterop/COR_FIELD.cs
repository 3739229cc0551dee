// Stand-in for JetBrains.Debugger.CorApi's COR_FIELD: one instance field of a type on the managed
// heap.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public struct COR_FIELD
  {
    public uint token;

    /// <summary>
    /// From the start of the object.
    /// </summary>
    public uint offset;
    public COR_TYPEID id;
    public CorElementType fieldType;
  }
}
