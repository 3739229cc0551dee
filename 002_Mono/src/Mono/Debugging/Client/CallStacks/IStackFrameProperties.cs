using JetBrains.Annotations;

namespace Mono.Debugging.Client.CallStacks
{
  /// <summary>
  /// What the debugger has worked out about a frame.
  /// </summary>
  public interface IStackFrameProperties
  {
    StackFrameOrigin FrameOrigin { get; }

    StackFrameKind FrameKind { get; }

    [NotNull]
    string MethodName { get; }

    /// <summary>
    /// Where in the sources the frame is, from the frame's symbols.
    /// </summary>
    [NotNull]
    SourceLocation SourceLocation { get; }
  }
}
