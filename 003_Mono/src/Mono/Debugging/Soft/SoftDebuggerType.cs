using Mono.Debugging.Autofac;

namespace Mono.Debugging.Soft
{
  /// <summary>
  /// Selects the components of the debugger for the Mono runtime's debugger agent.
  /// </summary>
  public class SoftDebuggerType : DebuggerType
  {
    public static readonly SoftDebuggerType Instance = new SoftDebuggerType();

    private SoftDebuggerType()
    {
    }
  }
}
