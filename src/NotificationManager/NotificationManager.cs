/*
 * Creates the three notification handlers in one place and disposes them together. Their
 * constructors run here in the order life production, game callback, daily reward. One Dispose of
 * this manager disposes all three through the CompositeDisposable, and that is when each schedules
 * its notifications for the time the player is away.
 */
using System;
using UniRx;

namespace NotificationManager
{
  public class NotificationManager : IDisposable
  {
    private readonly INotificationService notificationService;
    private CompositeDisposable disposables;
    public NotificationManager(INotificationService notificationService, LifeProduction lifeProduction, DailyRewardSystem dailyReward)
    {
      this.notificationService = notificationService;
      var lifeProductionNotification = new LifeProductionNotification(lifeProduction,notificationService);
      var gameCallbackNotification = new GameCallbackNotification(notificationService);
      var dailyRewardNotification = new DailyRewardNotification(notificationService,dailyReward);

      disposables = new CompositeDisposable(lifeProductionNotification,gameCallbackNotification, dailyRewardNotification);

    }

    public void Dispose()
    {
      disposables.Dispose();
    }
  }
}
