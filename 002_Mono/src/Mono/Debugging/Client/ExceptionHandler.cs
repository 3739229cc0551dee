using System;

namespace Mono.Debugging.Client
{
  /// <summary>
  /// Takes an exception raised by the debugger; true when it was handled.
  /// </summary>
  public delegate bool ExceptionHandler(Exception ex);
}
