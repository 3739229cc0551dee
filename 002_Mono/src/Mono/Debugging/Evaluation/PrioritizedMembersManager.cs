using Mono.Debugging.Autofac;

namespace Mono.Debugging.Evaluation
{
  /// <summary>
  /// The session's one prioritized-members manager. No member has been given priority yet.
  /// </summary>
  [DebuggerSessionComponent]
  public class PrioritizedMembersManager : IPrioritizedMembersManager
  {
  }
}
