// In-memory stand-in for a JetBrains.Debugger.CorApi ICorDebugAppDomain: just a name.
using JetBrains.Debugger.CorApi.ComInterop;

namespace JetBrains.Debugger.CorApi.InMemory
{
  public class CorDebugAppDomain : CorDebugComObject, ICorDebugAppDomain
  {
    public CorDebugAppDomain(string name)
    {
      Name = name;
    }

    public string Name { get; }
  }
}
