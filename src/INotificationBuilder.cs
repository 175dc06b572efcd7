using System;

/// <summary>
/// The setters return the concrete builder, as NotificationBuilder declares them, so a chain
/// started from INotificationService.Create keeps going.
/// </summary>
public interface INotificationBuilder
{
  NotificationBuilder SetTitle(string title);
  NotificationBuilder SetBody(string body);
  NotificationBuilder SetFireDate(DateTime fireDate);
  NotificationBuilder SetTag(string tag);
  string Build();
}
