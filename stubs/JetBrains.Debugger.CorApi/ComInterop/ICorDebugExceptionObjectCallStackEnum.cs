// Stand-in for JetBrains.Debugger.CorApi's ICorDebugExceptionObjectCallStackEnum: the frames of an
// exception's stack, top first.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugExceptionObjectCallStackEnum
  {
    int Next(uint count, CorDebugExceptionObjectStackFrame[] frames, out uint fetched);
  }
}
