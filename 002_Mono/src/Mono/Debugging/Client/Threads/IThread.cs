using JetBrains.Annotations;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Client.Threads
{
  /// <summary>
  /// A thread of the debugged program.
  /// </summary>
  public interface IThread
  {
    long Id { get; }

    /// <summary>
    /// Read anew on each call; valid while the program is stopped.
    /// </summary>
    [NotNull]
    ICallStack CallStack { get; }
  }
}
