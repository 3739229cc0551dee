namespace Mono.Debugging.Client.Threads
{
  /// <summary>
  /// A thread of the debugged program.
  /// </summary>
  public interface IThread
  {
    long Id { get; }
  }
}
