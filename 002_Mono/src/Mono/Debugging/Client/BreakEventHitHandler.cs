namespace Mono.Debugging.Client
{
  /// <summary>
  /// Decides, when a break event is hit, whether the program stops there.
  /// </summary>
  public delegate bool BreakEventHitHandler(string actionId, BreakEvent breakEvent);
}
