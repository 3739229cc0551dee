/*
 * Event data that does not change: the constructor sets all four values and the properties are
 * read-only.
 */
using System;

namespace Mono.Debugging.Client.Events
{
  /// <summary>
  /// A message from the debugger to the user.
  /// </summary>
  public class NotificationEventArgs : EventArgs
  {
    public NotificationEventArgs(string message, NotificationType type, NotificationSubject subject, bool isCustom)
    {
      Message = message;
      Type = type;
      Subject = subject;
      IsCustom = isCustom;
    }

    public string Message { get; }

    public NotificationType Type { get; }

    public NotificationSubject Subject { get; }

    public bool IsCustom { get; }
  }
}
