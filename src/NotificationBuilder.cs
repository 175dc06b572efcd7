/*
 * Fluent builder that fills one cross-platform local notification and hands it to
 * NotificationService for scheduling. The constructor links new iOS and Android property objects
 * into the notification, so each setter writes into those shared objects. Build schedules whatever
 * has been set so far and returns the id the service reports.
 */
using System;
using NotificationService;
using VoxelBusters.NativePlugins;

public class NotificationBuilder : INotificationBuilder
{
  private CrossPlatformNotification notification;
  private CrossPlatformNotification.iOSSpecificProperties iosProperties;
  private CrossPlatformNotification.AndroidSpecificProperties androidProperties;
  private readonly NotificationService.NotificationService notificationService;
  public NotificationBuilder(NotificationService.NotificationService notificationService)
  {
    this.notificationService = notificationService;
    iosProperties = new CrossPlatformNotification.iOSSpecificProperties();
    androidProperties = new CrossPlatformNotification.AndroidSpecificProperties();

    notification = new CrossPlatformNotification { iOSProperties = iosProperties, AndroidProperties = androidProperties };
    // Every notification starts with this icon name, which SetIcon can later replace.
    SetIcon("GameIcon.png");
  }

  public string Build()
  {
    // The returned id is what callers must store in order to cancel the notification later.
    return notificationService.Schedule(notification);
  }

  public NotificationBuilder SetTitle(string title)
  {
    // The same title is written to Android's content title and to the iOS alert action.
    androidProperties.ContentTitle = iosProperties.AlertAction = title;
    return this;
  }

  public NotificationBuilder SetBody(string body)
  {
    notification.AlertBody = body;
    return this;
  }

  public NotificationBuilder SetIcon(string iconName)
  {
    // The one name serves as both the iOS launch image and the Android large icon.
    iosProperties.LaunchImage = androidProperties.LargeIcon = iconName;
    return this;
  }

  public NotificationBuilder SetFireDate(DateTime fireDate)
  {
    notification.FireDate = fireDate;
    return this;
  }

  public NotificationBuilder SetRepeatInterval(RepeatInterval repeatInterval)
  {
    notification.RepeatInterval = Convert(repeatInterval);
    return this;
  }

  public NotificationBuilder SetTag(string tag)
  {
    // The tag is set on the Android properties only.
    androidProperties.Tag = tag;
    return this;
  }

  /// <summary>
  /// Maps each value one to one onto the plugin's enum; an undefined value throws
  /// ArgumentOutOfRangeException.
  /// </summary>
  private eNotificationRepeatInterval Convert(RepeatInterval repeatInterval)
  {
    switch (repeatInterval)
    {
      case RepeatInterval.NONE:
        return eNotificationRepeatInterval.NONE;
      case RepeatInterval.MINUTE:
        return eNotificationRepeatInterval.MINUTE;
      case RepeatInterval.HOUR:
        return eNotificationRepeatInterval.HOUR;
      case RepeatInterval.DAY:
        return eNotificationRepeatInterval.DAY;
      case RepeatInterval.WEEK:
        return eNotificationRepeatInterval.WEEK;
      case RepeatInterval.MONTH:
        return eNotificationRepeatInterval.MONTH;
      case RepeatInterval.YEAR:
        return eNotificationRepeatInterval.YEAR;
      default:
        throw new ArgumentOutOfRangeException(nameof(repeatInterval), repeatInterval, null);
    }
  }
}
