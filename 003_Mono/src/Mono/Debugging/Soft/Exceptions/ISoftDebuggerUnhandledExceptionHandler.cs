using JetBrains.Annotations;
using Mono.Debugger.Soft;

namespace Mono.Debugging.Soft.Exceptions
{
  /// <summary>
  /// May keep the program from stopping on an exception that no handler catches.
  /// </summary>
  public interface ISoftDebuggerUnhandledExceptionHandler
  {
    bool ShouldContinueOnException([NotNull] ObjectMirror exception);
  }
}
