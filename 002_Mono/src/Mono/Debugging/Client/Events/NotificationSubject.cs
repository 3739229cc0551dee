namespace Mono.Debugging.Client.Events
{
  /// <summary>
  /// What a notification to the user is about.
  /// </summary>
  public enum NotificationSubject
  {
    Default
  }
}
