/// <summary>
/// Local notifications: Create starts a builder whose Build schedules the notification and
/// returns the id that Cancel takes.
/// </summary>
public interface INotificationService
{
  INotificationBuilder Create();
  void Cancel(string notificationID);
}
