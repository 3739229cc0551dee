// Stand-in for JetBrains.Debugger.CorApi's ICorDebugFunction: a method, known by its module and
// metadata token.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugFunction
  {
    ICorDebugModule GetModule();

    uint GetToken();
  }
}
