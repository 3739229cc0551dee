namespace Mono.Debugging.Client
{
  /// <summary>
  /// A place or an event where the debugged program may stop: a breakpoint or a catchpoint.
  /// </summary>
  public class BreakEvent
  {
    /// <summary>
    /// Set by the debugger for its own break events; these stop even in code the user's options hide.
    /// </summary>
    public bool NonUserBreakpoint { get; set; }

    public bool Enabled { get; set; } = true;

    /// <summary>
    /// True when the break action is off for this hit, so the hit doesn't stop the program.
    /// </summary>
    public bool VerifyBreakActionOnHit()
    {
      return !Enabled;
    }
  }
}
