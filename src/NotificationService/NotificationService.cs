/*
 * Wraps the native plugin's local notifications: Create returns a new builder bound to this
 * service, Schedule passes a built notification to the plugin and returns its id, and Cancel
 * removes a notification by that id.
 */
using VoxelBusters.NativePlugins;

namespace NotificationService
{
  public class NotificationService : INotificationService
  {
    public INotificationBuilder Create()
    {
      return new NotificationBuilder(this);
    }

    public string Schedule(CrossPlatformNotification notification)
    {
      var notificationID = NPBinding.NotificationService.ScheduleLocalNotification(notification);
      return notificationID;
    }

    public void Cancel(string notificationID)
    {
      NPBinding.NotificationService.CancelLocalNotification(notificationID);
    }
  }
}
