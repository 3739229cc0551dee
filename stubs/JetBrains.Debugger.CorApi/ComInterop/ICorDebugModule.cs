// Stand-in for JetBrains.Debugger.CorApi's ICorDebugModule: a module loaded in the debuggee.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugModule
  {
    ICorDebugFunction GetFunctionFromToken(uint methodToken);

    /// <summary>
    /// The module's file path.
    /// </summary>
    string GetName();
  }
}
