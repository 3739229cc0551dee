/*
 * Tells whether a stack frame runs IL code or native code.
 */
namespace Mono.Debugging.Client
{
  public enum StackFrameKind
  {
    ILFrame,
    NativeFrame
  }
}
