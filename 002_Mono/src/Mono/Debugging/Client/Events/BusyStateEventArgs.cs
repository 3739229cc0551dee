using System;

namespace Mono.Debugging.Client.Events
{
  /// <summary>
  /// Tells that the debugger became busy or idle.
  /// </summary>
  public class BusyStateEventArgs : EventArgs
  {
  }
}
