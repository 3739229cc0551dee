using System;

namespace Mono.Debugging.Client.Events
{
  /// <summary>
  /// Tells that a module was loaded into the debugged program or unloaded from it.
  /// </summary>
  public class ModuleLoadedEventArgs : EventArgs
  {
  }
}
