namespace Mono.Debugging.Client.DebuggerOptions
{
  /// <summary>
  /// Which calls the IL interpreter runs by its own hooks instead of in the debugged program.
  /// </summary>
  public interface IInterpreterOptions
  {
  }
}
