namespace Mono.Debugging.Client.CallStacks
{
  /// <summary>
  /// What the debugger has worked out about a frame.
  /// </summary>
  public interface IStackFrameProperties
  {
    StackFrameOrigin FrameOrigin { get; }

    StackFrameKind FrameKind { get; }
  }
}
