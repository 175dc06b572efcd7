/*
 * Schedules and cancels the two daily-reward local notifications and keeps their ids across
 * sessions in PlayerPrefs. When a reward is given, a notification for one day later is scheduled.
 * On Dispose, if a reward is still waiting, a reminder for one hour later is scheduled. Both ids
 * are written to PlayerPrefs at the end of construction and on Dispose, so that the next session
 * can cancel them.
 */
using System;
using Renbevan.LocalizationTool;
using UnityEngine;

namespace NotificationManager
{
  public class DailyRewardNotification : IDisposable
  {
    private readonly DailyRewardSystem dailyReward;
    private readonly INotificationService notificationService;
    private string dailyRewardNotificatonID;
    private string collecID;
    /// <summary>
    /// Loads the ids saved last session and cancels the pending collect reminder, since the player
    /// is now back in the game; the 'reward ready' one is cancelled only once the reward is ready.
    /// </summary>
    public DailyRewardNotification(INotificationService notificationService, DailyRewardSystem dailyReward)
    {
      this.dailyReward = dailyReward;
      this.notificationService = notificationService;
      dailyReward.OnGiveReward += DailyReward_OnGiveReward;

      dailyRewardNotificatonID = PlayerPrefs.GetString("daily reward is ready", string.Empty);
      collecID = PlayerPrefs.GetString("daily reward reminder", string.Empty);

      if (!string.IsNullOrEmpty(collecID))
        notificationService.Cancel(collecID);
      // When no reward is waiting, the ready notification stays scheduled and its id is kept for a
      // later session.
      if (!string.IsNullOrEmpty(dailyRewardNotificatonID) && dailyReward.HaveReward())
        notificationService.Cancel(dailyRewardNotificatonID);

      // Saves the collect id unchanged even though it was just cancelled, so the next session
      // cancels it again.
      Save();
    }

    void Save()
    {
      PlayerPrefs.SetString("daily reward reminder", collecID);
      PlayerPrefs.SetString("daily reward is ready", dailyRewardNotificatonID);
    }
    private void DailyReward_OnGiveReward()
    {
      var notifMessage = LocalizationService.GetString("Notification/daily reward 1");
      // The new id reaches PlayerPrefs only at the next Save, which happens in Dispose.
      dailyRewardNotificatonID = notificationService.Create()
        .SetTitle(notifMessage)
        .SetBody(notifMessage)
        .SetFireDate(DateTime.Now.AddDays(1))
        .SetTag("daily reward")
        .Build();
    }
    public void Dispose()
    {
      // With no reward waiting, collecID keeps its earlier value, and that value is what gets
      // saved.
      if (dailyReward.HaveReward())
      {
        var notifMessage = LocalizationService.GetString("Notification/daily reward 2");
        collecID = notificationService.Create()
                                  .SetTitle(notifMessage)
                                  .SetBody(notifMessage)
                                  .SetFireDate(DateTime.Now.AddHours(1))
                                  .SetTag("daily reward")
                                  .Build();
      }

      Save();
    }
  }
}
