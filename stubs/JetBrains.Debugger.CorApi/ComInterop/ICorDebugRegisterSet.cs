// Stand-in for JetBrains.Debugger.CorApi's ICorDebugRegisterSet: the registers of a chain or frame.
namespace JetBrains.Debugger.CorApi.ComInterop
{
  public interface ICorDebugRegisterSet
  {
    /// <summary>
    /// Copies the native CONTEXT of the register set into context, at most contextSize bytes.
    /// </summary>
    int GetThreadContext(uint contextSize, byte[] context);
  }
}
