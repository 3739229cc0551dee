namespace Debugger.Common.EnC
{
  /// <summary>
  /// A statement that a thread of the debugged program is executing, as edit-and-continue sees it.
  /// </summary>
  public class ActiveStatement
  {
  }
}
