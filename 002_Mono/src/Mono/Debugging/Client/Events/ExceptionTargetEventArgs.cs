using JetBrains.Annotations;

namespace Mono.Debugging.Client.Events
{
  /// <summary>
  /// A stop on a thrown exception.
  /// </summary>
  public class ExceptionTargetEventArgs : TargetEventArgs
  {
    public ExceptionTargetEventArgs(TargetEventType type, bool isHandled, bool isInUserCode,
      [NotNull] string exceptionName, bool isBreak)
      : base(type)
    {
      IsHandled = isHandled;
      IsInUserCode = isInUserCode;
      ExceptionName = exceptionName;
      IsBreak = isBreak;
    }

    /// <summary>
    /// False for an exception that no handler catches.
    /// </summary>
    public bool IsHandled { get; }

    public bool IsInUserCode { get; }

    /// <summary>
    /// The exception name of the catchpoint that stopped the program.
    /// </summary>
    [NotNull]
    public string ExceptionName { get; }

    /// <summary>
    /// True when the program stays stopped on the exception.
    /// </summary>
    public bool IsBreak { get; }
  }
}
