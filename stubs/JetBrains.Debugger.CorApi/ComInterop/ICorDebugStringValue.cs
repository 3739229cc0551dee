// Stand-in for JetBrains.Debugger.CorApi's ICorDebugStringValue: a string object.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugStringValue : ICorDebugValue
  {
    int GetLength(out uint length);
  }
}
