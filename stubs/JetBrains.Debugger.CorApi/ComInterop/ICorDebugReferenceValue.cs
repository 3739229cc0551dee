// Stand-in for JetBrains.Debugger.CorApi's ICorDebugReferenceValue: a reference, possibly null.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugReferenceValue : ICorDebugValue
  {
    bool IsNull();
  }
}
