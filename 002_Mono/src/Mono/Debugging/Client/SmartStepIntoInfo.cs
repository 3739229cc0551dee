namespace Mono.Debugging.Client
{
  /// <summary>
  /// The calls on the current line that a smart step into can enter.
  /// </summary>
  public class SmartStepIntoInfo
  {
  }
}
