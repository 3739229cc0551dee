using JetBrains.Annotations;

namespace Mono.Debugging.Client.Breakpoints
{
  public static class BreakEventsUtil
  {
    /// <summary>
    /// The reason a catchpoint doesn't stop on an exception thrown where it was, or null when it does.
    /// </summary>
    [CanBeNull]
    public static string ValidateCatchpointSourceAndHandlerConditions([NotNull] Catchpoint catchpoint,
      bool exceptionOccursInUserCode)
    {
      return catchpoint.JustMyCode && !exceptionOccursInUserCode
        ? $"Exception {catchpoint.ExceptionName} is not thrown in user code, the catchpoint is just-my-code"
        : null;
    }
  }
}
