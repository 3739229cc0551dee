using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Client.Steppers
{
  /// <summary>
  /// Names frames that stepping doesn't stop in.
  /// </summary>
  public interface IFrameFilter
  {
    bool SkipFrame(IStackFrame frame);
  }
}
