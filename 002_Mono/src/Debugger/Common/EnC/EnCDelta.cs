namespace Debugger.Common.EnC
{
  /// <summary>
  /// One edit-and-continue change to apply to the debugged program.
  /// </summary>
  public class EnCDelta
  {
  }
}
