namespace Mono.Debugging.Win32.ThreadContexts
{
  public static class ContextProcessorUtils
  {
    /// <summary>
    /// True when the processor reads x64 contexts, false for WOW64 ones.
    /// </summary>
    public static bool Is64Bit(CorContextProcessor processor) => processor.Is64Bit;
  }
}
