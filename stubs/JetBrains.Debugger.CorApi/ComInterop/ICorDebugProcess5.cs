// Stand-in for JetBrains.Debugger.CorApi's ICorDebugProcess5: type ids and object layouts on the
// managed heap.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugProcess5
  {
    int GetTypeID(ulong objectAddress, out COR_TYPEID typeId);

    int GetTypeForTypeID(COR_TYPEID typeId, out ICorDebugType type);

    int GetTypeLayout(COR_TYPEID typeId, out COR_TYPE_LAYOUT layout);

    int GetArrayLayout(COR_TYPEID typeId, out COR_ARRAY_LAYOUT layout);

    /// <summary>
    /// Fills at most count entries of fields; fetched says how many were filled.
    /// </summary>
    int GetTypeFields(COR_TYPEID typeId, uint count, COR_FIELD[] fields, out uint fetched);
  }
}
