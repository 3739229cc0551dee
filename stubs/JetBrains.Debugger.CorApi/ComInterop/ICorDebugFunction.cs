// Stand-in for JetBrains.Debugger.CorApi's ICorDebugFunction: a method, known by its module and
// metadata token.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugFunction
  {
    ICorDebugModule GetModule();

    uint GetToken();

    /// <summary>
    /// The bytes of the method's IL body.
    /// </summary>
    byte[] GetILCode();
  }
}
