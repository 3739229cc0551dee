/*
 * Has no members of its own. The private constructor makes Instance its only object, and
 * DebuggerSessionComponent attributes name its type.
 */
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Client.DummyDebugger
{
  public class DummyDebuggerType : DebuggerType
  {
    public static readonly DummyDebuggerType Instance = new DummyDebuggerType();
    private DummyDebuggerType(){}
  }
}
