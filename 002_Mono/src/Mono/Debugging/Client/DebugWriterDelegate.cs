namespace Mono.Debugging.Client
{
  /// <summary>
  /// Takes a debug message of the debugged program.
  /// </summary>
  public delegate void DebugWriterDelegate(int level, string category, string message);
}
