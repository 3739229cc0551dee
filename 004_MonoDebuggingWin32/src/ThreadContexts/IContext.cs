namespace Mono.Debugging.Win32.ThreadContexts
{
  /// <summary>
  /// The registers of a native thread, as Windows' CONTEXT of the thread's architecture.
  /// </summary>
  public interface IContext
  {
    /// <summary>
    /// The instruction pointer.
    /// </summary>
    ulong GetIp();

    void SetIp(ulong ip);
  }
}
