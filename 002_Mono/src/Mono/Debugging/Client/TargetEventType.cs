namespace Mono.Debugging.Client
{
  /// <summary>
  /// What happened to the debugged program.
  /// </summary>
  public enum TargetEventType
  {
    TargetReady,
    TargetStopped,
    TargetInterrupted,
    TargetHitBreakpoint,
    TargetSignaled,
    TargetExited,
    ExceptionThrown,
    UnhandledException,
    ThreadStarted,
    ThreadStopped
  }
}
