/*
 * Schedules local notifications around the life production timer and keeps their ids in
 * PlayerPrefs. It listens to the begin and advance events of the production and schedules a "life
 * ready" notification at the end time each event reports. On Dispose it schedules a one-hour
 * callback whose message depends on whether production is still running. Both ids are loaded in
 * the constructor and saved only in Dispose.
 */
using System;
using Extensions;
using Renbevan.LocalizationTool;
using UnityEngine;

namespace NotificationManager
{
  public class LifeProductionNotification : IDisposable
  {
    private readonly LifeProduction lifeProduction;
    private readonly INotificationService notificationService;
    /// <summary>
    /// Tag values for the two notification kinds; the builder applies tags on Android only.
    /// </summary>
    private const string LIFE_PRODUCTION_TAG = "live production";
    private const string LIFE_PRODUCTION_CALLBACK_TAG = "live production callback";
    private string lifeReadyNotificationID;
    private string callbackNotificationID;
    public LifeProductionNotification(LifeProduction lifeProduction, INotificationService notificationService)
    {
      this.lifeProduction = lifeProduction;
      this.notificationService = notificationService;
      lifeProduction.OnProductionBegin += LifeProduction_OnProductionBegin;
      lifeProduction.OnAdvanceProduction += LifeProduction_OnAdvanceProduction;

      // GetString with no default returns an empty string for a missing key, which the
      // IsNullOrEmpty checks treat as having no notification.
      callbackNotificationID = PlayerPrefs.GetString("life production callback id");
      lifeReadyNotificationID = PlayerPrefs.GetString("life production notification id");
    }
    /// <summary>
    /// Each advance cancels the stored ready notification and schedules a new one at the new
    /// endTime.
    /// </summary>
    private void LifeProduction_OnAdvanceProduction(DateTime endTime)
    {
      if (!string.IsNullOrEmpty(lifeReadyNotificationID))
        notificationService.Cancel(lifeReadyNotificationID);
      var notifMessage = LocalizationService.GetString("Notification/life production ready");
      lifeReadyNotificationID = notificationService.Create().SetTitle(notifMessage).SetBody(notifMessage).SetFireDate(endTime).SetTag(LIFE_PRODUCTION_TAG).Build();
    }
    private void LifeProduction_OnProductionBegin(DateTime endTime)
    {
      var notifMessage = LocalizationService.GetString("Notification/life production ready");
      // Schedules at the end time reported by the event and stores the new id in place of the
      // earlier one.
      lifeReadyNotificationID = notificationService.Create().SetTitle(notifMessage).SetBody(notifMessage).SetFireDate(endTime).SetTag(LIFE_PRODUCTION_TAG).Build();
    }
    
    private void Save()
    {
      PlayerPrefs.SetString("life production callback id", callbackNotificationID);
      PlayerPrefs.SetString("life production notification id", lifeReadyNotificationID);
    }
    public void Dispose()
    {
      // The callback from the last session is cancelled before a new one is scheduled.
      if (!string.IsNullOrEmpty(callbackNotificationID))
        notificationService.Cancel(callbackNotificationID);
      // Both branches fire one hour from now and differ only in the message: while producing it
      // uses "life production 3", otherwise one of variants 1, 2, 4 or 5.
      if (lifeProduction.isProducing)
      {
        var notifMessage = LocalizationService.GetString("Notification/life production 3");
        callbackNotificationID = notificationService.Create()
                                                    .SetTitle(notifMessage)
                                                    .SetBody(notifMessage)
                                                    .SetFireDate(DateTime.Now.AddHours(1))
                                                    .SetTag(LIFE_PRODUCTION_CALLBACK_TAG)
                                                    .Build();
      }
      else
      {
        int variant = new int[] { 1, 2, 4, 5}.Random();
        var notifMessage = LocalizationService.GetString($"Notification/life production {variant}");
        callbackNotificationID = notificationService.Create()
                                                    .SetTitle(notifMessage)
                                                    .SetBody(notifMessage)
                                                    .SetFireDate(DateTime.Now.AddHours(1))
                                                    .SetTag(LIFE_PRODUCTION_CALLBACK_TAG)
                                                    .Build();
      }

      // The ready notification is not cancelled here, so it still fires at its end time while the
      // player is away.
      Save();
    }
  }
}
