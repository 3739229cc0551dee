using JetBrains.Annotations;
using Mono.Debugging.Client;

namespace Mono.Debugging.Utils
{
  /// <summary>
  /// Lists the calls of the statement a thread is stopped at, for smart step into.
  /// </summary>
  public interface ISmartStepIntoProvider
  {
    /// <summary>
    /// Null when the calls can't be listed there.
    /// </summary>
    [CanBeNull]
    SmartStepIntoInfo GetSmartStepIntoInfo(long threadId);
  }
}
