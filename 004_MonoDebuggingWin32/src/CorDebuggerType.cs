using Mono.Debugging.Autofac;

namespace Mono.Debugging.Win32
{
  /// <summary>
  /// Selects the components of the debugger for the CLR's debugging API.
  /// </summary>
  public class CorDebuggerType : DebuggerType
  {
    public static readonly CorDebuggerType Instance = new CorDebuggerType();

    private CorDebuggerType()
    {
    }
  }
}
