// Stand-in for JetBrains.Debugger.CorApi's COR_TYPEID: identifies a type on the managed heap; all
// zero means none.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public struct COR_TYPEID
  {
    public ulong token1;
    public ulong token2;
  }
}
