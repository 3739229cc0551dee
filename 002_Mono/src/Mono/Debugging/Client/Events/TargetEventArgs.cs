using System;
using Debugger.Common.ProcessAttach;
using Mono.Debugging.Client.Threads;

namespace Mono.Debugging.Client.Events
{
  /// <summary>
  /// Carries one event of the debugged program, with the process and the thread it happened in
  /// where the backend knows them.
  /// </summary>
  public class TargetEventArgs : EventArgs
  {
    public TargetEventArgs(TargetEventType type)
    {
      Type = type;
    }

    public TargetEventType Type { get; }

    public ProcessInfo Process { get; set; }

    public IThread Thread { get; set; }

    /// <summary>
    /// The break event the program stopped on, if any.
    /// </summary>
    public BreakEvent BreakEvent { get; set; }
  }
}
