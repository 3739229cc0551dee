// In-memory stand-in for a JetBrains.Debugger.CorApi ICorDebugFunction: a metadata token, a module and
// IL code bytes.
using JetBrains.Debugger.CorApi.ComInterop;

namespace JetBrains.Debugger.CorApi.InMemory
{
  public class CorDebugFunction : CorDebugComObject, ICorDebugFunction
  {
    /// <summary>
    /// Adds the function to module.Functions.
    /// </summary>
    public CorDebugFunction(CorDebugModule module, uint token)
    {
      Module = module;
      Token = token;
      module.Functions.Add(this);
    }

    public CorDebugModule Module { get; }

    public uint Token { get; }

    /// <summary>
    /// Held for tests; no interface member reads it.
    /// </summary>
    public byte[] ILCode { get; set; } = new byte[0];

    public ICorDebugModule GetModule()
    {
      return Module;
    }

    public byte[] GetILCode()
    {
      return ILCode;
    }

    public uint GetToken()
    {
      return Token;
    }
  }
}
