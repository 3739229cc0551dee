// In-memory stand-in for a JetBrains.Debugger.CorApi ICorDebugModule: a name and the functions found
// by token.
using System.Collections.Generic;
using System.Linq;
using JetBrains.Debugger.CorApi.ComInterop;

namespace JetBrains.Debugger.CorApi.InMemory
{
  public class CorDebugModule : CorDebugComObject, ICorDebugModule
  {
    public CorDebugModule(string name)
    {
      Name = name;
    }

    public string Name { get; }

    /// <summary>
    /// A new CorDebugFunction adds itself here.
    /// </summary>
    public List<CorDebugFunction> Functions { get; } = new List<CorDebugFunction>();

    /// <summary>
    /// Null when no function has the token.
    /// </summary>
    public string GetName()
    {
      return Name;
    }

    public ICorDebugFunction GetFunctionFromToken(uint methodToken)
    {
      return Functions.FirstOrDefault(function => function.Token == methodToken);
    }
  }
}
