using System;

namespace Mono.Debugging.Client
{
  /// <summary>
  /// The program was stopped because something failed, with what failed.
  /// </summary>
  public class ForceStopBreakEvent : BreakEvent
  {
    public Exception Exception { get; set; }
  }
}
