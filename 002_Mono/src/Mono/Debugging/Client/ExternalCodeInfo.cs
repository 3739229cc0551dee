namespace Mono.Debugging.Client
{
  /// <summary>
  /// Whether code is the user's own.
  /// </summary>
  public enum ExternalCodeInfo
  {
    UserCode,
    Unsure,
    ExternalCode
  }
}
