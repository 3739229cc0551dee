namespace Mono.Debugging.Client.Events
{
  /// <summary>
  /// How serious a notification to the user is.
  /// </summary>
  public enum NotificationType
  {
    Info,
    Warning,
    Error
  }
}
