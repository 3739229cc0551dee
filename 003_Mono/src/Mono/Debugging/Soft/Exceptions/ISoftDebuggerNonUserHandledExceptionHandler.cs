using JetBrains.Annotations;
using Mono.Debugger.Soft;

namespace Mono.Debugging.Soft.Exceptions
{
  /// <summary>
  /// May keep the program from stopping on a thrown exception that a handler catches.
  /// </summary>
  public interface ISoftDebuggerNonUserHandledExceptionHandler
  {
    bool ShouldContinueOnException([NotNull] ObjectMirror exception);
  }
}
