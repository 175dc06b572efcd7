// Stand-in for VoxelBusters Native Plugins local notifications (VoxelBusters.NativePlugins.NotificationService,
// CrossPlatformNotification): scheduled notifications are kept in NotificationService.Scheduled by id with their fire dates.
using System;
using System.Collections.Generic;

namespace VoxelBusters.NativePlugins
{
    public enum eNotificationRepeatInterval { NONE, MINUTE, HOUR, DAY, WEEK, MONTH, YEAR }

    public class CrossPlatformNotification
    {
        public class iOSSpecificProperties
        {
            public string AlertAction { get; set; }
            public string LaunchImage { get; set; }
        }

        public class AndroidSpecificProperties
        {
            public string ContentTitle { get; set; }
            public string LargeIcon { get; set; }
            public string Tag { get; set; }
        }

        public string AlertBody { get; set; }
        public DateTime FireDate { get; set; }
        public eNotificationRepeatInterval RepeatInterval { get; set; }
        public iOSSpecificProperties iOSProperties { get; set; }
        public AndroidSpecificProperties AndroidProperties { get; set; }

        public override string ToString() => FireDate.ToString("u") + " " + AndroidProperties?.ContentTitle + ": " + AlertBody
            + (RepeatInterval != eNotificationRepeatInterval.NONE ? " (every " + RepeatInterval + ")" : "");
    }

    public class NotificationService
    {
        // Host-facing: the pending local notifications by id.
        public readonly Dictionary<string, CrossPlatformNotification> Scheduled = new Dictionary<string, CrossPlatformNotification>();

        public string ScheduleLocalNotification(CrossPlatformNotification _notification)
        {
            var id = Guid.NewGuid().ToString("N");
            // Notifications are only stored and logged here and never fire. Repeat intervals have
            // no effect. The plugin instead hands them to the operating system to deliver at
            // FireDate.
            Scheduled[id] = _notification;
            Console.WriteLine("[Notifications] scheduled " + id + " " + _notification);
            return id;
        }

        public void CancelLocalNotification(string _notificationID)
        {
            if (_notificationID != null && Scheduled.Remove(_notificationID))
                Console.WriteLine("[Notifications] cancelled " + _notificationID);
        }
    }
}
