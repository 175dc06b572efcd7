/*
 * Tracks, per chapter, how many stage clues the player had found when its notification was last
 * dismissed, and reports a notification while the current count is higher. The current count is
 * computed live from the stage list and the inventory's score data. The dismissed counts live in a
 * serialized list that is stored in PlayerPrefs as JSON under the given key. Dismissing stores the
 * current count, saves, then raises the dismiss event, which is also exposed as an observable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ApplicationSetup.Stages;
using UniRx;
using UnityEngine;
using Zenject;

[Serializable]
public class ClueNotification
{

    /// <summary>
    /// Holds at most one entry per chapter, because DismissNotificationFor updates an existing
    /// entry instead of adding another.
    /// </summary>
    [SerializeField] private List<NotificationData> notificationData;
    [Serializable]
    private class NotificationData
    {
        public int chapterIndex;
        public int previousClueCount;

        public NotificationData(int chapterIndex, int previousClueCount)
        {
            this.chapterIndex = chapterIndex;
            this.previousClueCount = previousClueCount;
        }
    }

    private readonly Inventory inventory;
    private readonly AllStages stages;
    private readonly string playerPrefsKey;

    public event Action<int> OnNotificationDismiss;

    public IObservable<int> OnNotificationDismissObservable => Observable.FromEvent<int>(e => OnNotificationDismiss += e, e => OnNotificationDismiss -= e);


    [Inject]
    public ClueNotification(Inventory inventory, AllStages stages) : this(inventory, stages, "clueNotification")
    {
        
    }
    
    public ClueNotification(Inventory inventory, AllStages stages, string playerPrefsKey)
    {
        this.stages = stages;
        this.inventory = inventory;
        this.playerPrefsKey = playerPrefsKey;
        // Load runs last so that playerPrefsKey is already set when it is read.
        Load();
    }

    public bool HasNotificationFor(int chapterIndex)
    {
        var currentClueCount = GetCurrentClueCountFor(chapterIndex);
        var previousClueCount = GetPreviousClueCountFor(chapterIndex);
        // Example: three stages with clues found and a stored count of 2 gives true; a chapter
        // never dismissed compares against 0, so any found clue shows a notification.
        return currentClueCount > previousClueCount;
    }

    public void DismissNotificationFor(int chapterIndex)
    {
        var clueCount = GetCurrentClueCountFor(chapterIndex);
        var entry = notificationData.FirstOrDefault(s => s.chapterIndex == chapterIndex);
        
        if(entry != null)
        {
            entry.previousClueCount = clueCount;
        }
        else
        {
            notificationData.Add(new NotificationData(chapterIndex, clueCount));
        }
        Save();
        OnNotificationDismiss?.Invoke(chapterIndex);
    }

    public int GetPreviousClueCountFor(int chapterIndex)
    {
        var entry = notificationData.FirstOrDefault(s => s.chapterIndex == chapterIndex);
        return entry == null ? 0 : entry.previousClueCount;
    }

    public int GetCurrentClueCountFor(int chapterIndex)
    {
        // First throws when no chapter has this index; null stage entries are skipped rather than
        // counted.
        return stages.chapters.First(chapter => chapter.index == chapterIndex).stages.Count(stage => stage != null && stage.GetScoreData(inventory).clueFound);
    }
    
    private void Save()
    {
        // FromJsonOverwrite in Load reads this same JSON back into the existing object, replacing
        // the list.
        var saveJson = JsonUtility.ToJson(this);
        PlayerPrefs.SetString(playerPrefsKey, saveJson);
    }

    private void Load()
    {
        if (PlayerPrefs.HasKey(playerPrefsKey))
        {
            var saveJson = PlayerPrefs.GetString(playerPrefsKey);
            JsonUtility.FromJsonOverwrite(saveJson, this);
        }
        else
        {
            // Without a save, the list must be created here, since the other methods read it
            // without a null check.
            notificationData = new List<NotificationData>();
        }
    }
}
