// Stand-in for JetBrains.Interop's DebugExceptionCode: the codes of native exceptions in debug
// events.
namespace JetBrains.Interop.Windows.Declarations.Constants
{
  public enum DebugExceptionCode : uint
  {
    EXCEPTION_BREAKPOINT = 0x80000003,
    EXCEPTION_SINGLE_STEP = 0x80000004
  }
}
