/*
 * Keeps one "return to the game" local notification pending while the player is away. Construction
 * cancels the notification stored from the last session and deletes its PlayerPrefs key. Dispose
 * schedules a new one for two days later with a randomly chosen localized message and stores its
 * id.
 */
using System;
using Extensions;
using Renbevan.LocalizationTool;
using UnityEngine;

namespace NotificationManager
{
    /// <summary>
    /// notificação que é disparada 1 vez, 2 dias depois que o player sai do jogo
    /// </summary>
    public class GameCallbackNotification : IDisposable 
    {
        private readonly INotificationService notificationService;
        public GameCallbackNotification(INotificationService notificationService)
        {
            this.notificationService = notificationService;

            // ao entrar no jogo, cancela a notificação de 2 dias
            string id = PlayerPrefs.GetString("full game callback notification", string.Empty);
            if (!string.IsNullOrEmpty(id))
            {
                notificationService.Cancel(id);
                PlayerPrefs.DeleteKey("full game callback notification");
            }
        }


        public void Dispose()
        {
           // The chosen number, from 1 to 9, selects which localization key supplies the message.
           int variant = new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 }.Random();

            var notifMessage = LocalizationService.GetString($"Notification/callback to game {variant}");
            string notId = notificationService.Create()
                                              .SetTitle(notifMessage)
                                              .SetBody(notifMessage)
                                              .SetFireDate(DateTime.Now.AddDays(2))
                                              .SetTag("full game callback")
                                              .Build();

            // Stored under the same key the constructor reads, so the next session can cancel this
            // notification.
            PlayerPrefs.SetString("full game callback notification", notId);
        }
    }
}
