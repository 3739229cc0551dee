namespace Mono.Debugging.Client.CallStacks
{
  /// <summary>
  /// Where the code of a frame comes from, as the debugger shows it.
  /// </summary>
  public enum StackFrameOrigin
  {
    UserCode,
    External,
    Decompiled
  }
}
