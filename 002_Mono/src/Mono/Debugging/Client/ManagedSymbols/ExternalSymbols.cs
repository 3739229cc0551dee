namespace Mono.Debugging.Client.ManagedSymbols
{
  /// <summary>
  /// Where external symbols may come from: only the debug data the IDE has already handed in, or
  /// also a new request to the IDE.
  /// </summary>
  public enum ExternalSymbols
  {
    Cached,
    FromHost
  }
}
