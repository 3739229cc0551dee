using System;
using JetBrains.Annotations;
using JetBrains.Util;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Client.Breakpoints
{
  /// <summary>
  /// Stops the program when an exception of a type is thrown.
  /// </summary>
  public class Catchpoint : BreakEvent
  {
    public Catchpoint([NotNull] string exceptionName, bool includeSubclasses, bool justMyCode)
    {
      ExceptionName = exceptionName;
      IncludeSubclasses = includeSubclasses;
      JustMyCode = justMyCode;
    }

    /// <summary>
    /// The full name of the exception type; a generic type definition is named with its arity (List`1).
    /// </summary>
    [NotNull]
    public string ExceptionName { get; }

    public bool IncludeSubclasses { get; }

    /// <summary>
    /// Stops only on exceptions thrown in user code.
    /// </summary>
    public bool JustMyCode { get; }

    public bool BreakIfHandledByUserCode { get; set; } = true;

    public bool BreakIfUnhandled { get; set; } = true;

    public bool ForGenericType()
    {
      return ExceptionName.IndexOf('`') >= 0;
    }

    /// <summary>
    /// True when an exception handled in a frame of the given kind is not to stop the program: a
    /// just-my-code catchpoint doesn't stop on what code other than the user's handles.
    /// </summary>
    public bool ShouldContinueOnHandledCatchpoint(ExceptionHandlerFrameKind handlerFrameKind, [NotNull] ILogger logger,
      [NotNull] IDebuggerSession session, [NotNull] Func<IStackFrame> getTopFrame, [NotNull] string exceptionTypeName)
    {
      if (!JustMyCode || handlerFrameKind != ExceptionHandlerFrameKind.NonUserCode)
        return false;
      logger.Trace($"Exception {exceptionTypeName} thrown at {getTopFrame()} is handled in non-user code");
      return true;
    }
  }
}
