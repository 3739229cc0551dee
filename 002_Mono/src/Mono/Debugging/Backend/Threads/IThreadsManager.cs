using JetBrains.Annotations;

namespace Mono.Debugging.Backend.Threads
{
  /// <summary>
  /// The threads of the program as the stepper sees them, over the backend's thread objects.
  /// </summary>
  public interface IThreadsManager<TThread>
  {
    [CanBeNull]
    IThread<TThread> ActiveThread { get; }

    [NotNull]
    IThread<TThread> GetThread([NotNull] TThread thread);

    /// <summary>
    /// Lets the program run on from the stop it is in.
    /// </summary>
    void ContinueWithTimeStamp();
  }
}
