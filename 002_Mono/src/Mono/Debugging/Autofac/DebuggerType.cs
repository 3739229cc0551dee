namespace Mono.Debugging.Autofac
{
  /// <summary>
  /// Names one kind of debugger. Each kind is a singleton, and a component that lists a kind in its
  /// DebuggerSessionComponent attribute is made only in that kind's sessions.
  /// </summary>
  public abstract class DebuggerType
  {
  }
}
