namespace Mono.Debugging.Client
{
  /// <summary>
  /// Takes text written by the debugged program or the debugger, to standard error or output.
  /// </summary>
  public delegate void OutputWriterDelegate(bool isStderr, string text);
}
