using System;

namespace Mono.Debugging.Client.Events
{
  /// <summary>
  /// Carries one event of the debugged program.
  /// </summary>
  public class TargetEventArgs : EventArgs
  {
    public TargetEventArgs(TargetEventType type)
    {
      Type = type;
    }

    public TargetEventType Type { get; }
  }
}
