namespace Mono.Debugging.Client.Values.DelegateSubscribers
{
  /// <summary>
  /// Where the code a delegate runs comes from.
  /// </summary>
  public struct DelegateSourceInfo
  {
  }
}
