using System;

namespace Mono.Debugging.Client
{
  /// <summary>
  /// The debugged program could not be started.
  /// </summary>
  public class DebuggerStartupException : Exception
  {
    public DebuggerStartupException(string message, bool isUserError) : base(message)
    {
    }
  }
}
