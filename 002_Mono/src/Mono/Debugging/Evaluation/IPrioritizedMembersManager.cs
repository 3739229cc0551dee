namespace Mono.Debugging.Evaluation
{
  /// <summary>
  /// Knows which members of a type the user wants shown first.
  /// </summary>
  public interface IPrioritizedMembersManager
  {
  }
}
