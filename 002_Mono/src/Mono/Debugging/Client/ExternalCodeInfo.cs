namespace Mono.Debugging.Client
{
  /// <summary>
  /// Whether a frame's code is the user's own, external to it, or can't be told.
  /// </summary>
  public enum ExternalCodeInfo
  {
    UserCode,
    Unsure,
    ExternalCode
  }
}
