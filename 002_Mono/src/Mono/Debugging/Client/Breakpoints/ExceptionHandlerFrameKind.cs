namespace Mono.Debugging.Client.Breakpoints
{
  /// <summary>
  /// Where a thrown exception is caught, as far as the backend knows it.
  /// </summary>
  public enum ExceptionHandlerFrameKind
  {
    NotHandled,
    UserCode,
    NonUserCode
  }
}
