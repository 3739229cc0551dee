// Stand-in for JetBrains.Debugger.CorApi's CorDebugChainReason: why a chain of frames begins.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public enum CorDebugChainReason
  {
    CHAIN_ENTER_MANAGED = 0x80,
    CHAIN_ENTER_UNMANAGED = 0x100,
    CHAIN_FUNC_EVAL = 0x800
  }
}
