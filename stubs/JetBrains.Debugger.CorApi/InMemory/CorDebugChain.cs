// In-memory stand-in for a JetBrains.Debugger.CorApi ICorDebugChain: a reason and a calling chain.
using JetBrains.Debugger.CorApi.ComInterop;

namespace JetBrains.Debugger.CorApi.InMemory
{
  public class CorDebugChain : CorDebugComObject, ICorDebugChain
  {
    public CorDebugChain(CorDebugChainReason reason)
    {
      Reason = reason;
    }

    public CorDebugChainReason Reason { get; set; }

    public ICorDebugChain Caller { get; set; }

    /// <summary>
    /// The native CONTEXT bytes of the chain's registers, or null.
    /// </summary>
    public byte[] Context { get; set; }

    public int GetReason(out CorDebugChainReason reason)
    {
      reason = Reason;
      return S_OK;
    }

    public int GetCaller(out ICorDebugChain chain)
    {
      chain = Caller;
      return chain != null ? S_OK : E_FAIL;
    }

    public int GetRegisterSet(out ICorDebugRegisterSet registers)
    {
      registers = Context == null ? null : new CorDebugRegisterSet(Context);
      return registers != null ? S_OK : E_FAIL;
    }
  }
}
