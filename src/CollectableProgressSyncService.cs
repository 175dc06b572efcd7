/*
 * Keeps the collectable key list in step with a cloud save slot, using a timestamp stored both in
 * the cloud and in PlayerPrefs to choose the direction. On initialisation, or once the cloud store
 * reports it is ready, the server list replaces the local one if the server timestamp is newer.
 * Each newly stored key then pushes the whole list and stamps both sides with the same time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SdkIntegration.CloudSave;
using UnityEngine;
using Zenject;

public class CollectableProgressSyncService : IInitializable
{
    private readonly ICloudSave cloudSave;
    private readonly CollectableProgress collectableProgress;

    public CollectableProgressSyncService(ICloudSave cloudSave, CollectableProgress collectableProgress)
    {
        this.cloudSave = cloudSave;
        this.collectableProgress = collectableProgress;
    }

    public const string SAVE_SLOT = "collectableProgress";
    public const string LAST_SAVE_TIME = "SyncCollectableProgress.lastSaveTime";
    
    public void Initialize()
    {
        if (cloudSave.IsInitialised())
        {
            TryLoadFromServer();
        }
        else
        {
            cloudSave.KeyValueStoreDidInitialiseEvent += _ => TryLoadFromServer();
        }
        
        collectableProgress.OnProgressReported += _ => PushDataToServer(collectableProgress.keyList);
    }

    public DateTime GetServerSaveTime()
    {
        var lastSaveTimeIsoString = cloudSave.GetString(LAST_SAVE_TIME);
        // A missing or unparsable value yields default(DateTime), the earliest date, so any valid
        // stamp is newer than it.
        return DateTime.TryParse(lastSaveTimeIsoString, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dateTime) ? dateTime : default(DateTime);
    }
    
    public DateTime GetLocalSaveTime()
    {
        var lastSaveTimeIsoString = PlayerPrefs.GetString(LAST_SAVE_TIME);
        return DateTime.TryParse(lastSaveTimeIsoString, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dateTime) ? dateTime : default(DateTime);
    }

    public bool IsServerDataFresh()
    {
        // The comparison is strict: after a push both stamps are equal, so the server copy is not
        // loaded back.
        return GetServerSaveTime() > GetLocalSaveTime();
    }

    public void TryLoadFromServer()
    {
        if(IsServerDataFresh())
        {
            var listData = cloudSave.GetList(SAVE_SLOT);
            if(listData != null)
            {
                LoadDataFromServer(listData);    
            }
        }
    }

    public void LoadDataFromServer(IList listData)
    {
        try
        {
            // The whole conversion finishes before the assignment, so a non-string element throws
            // here and leaves keyList unchanged. The new list is set in memory only and is not
            // written to PlayerPrefs here.
            var list = listData.Cast<object>().ToList().Cast<string>().ToList();
            collectableProgress.keyList = list;
        }
        catch (Exception ex)
        {
            var syncEx = new Exception("Erro ao carregar progresso das coletas do servidor", ex);
            Debug.LogException(syncEx);
        }
    }

    public void PushDataToServer(IList listData)
    {
        var mostRecentSaveTime = DateTime.Now.ToString(CultureInfo.InvariantCulture);
        cloudSave.SetList(SAVE_SLOT,  listData);
        cloudSave.SetString(LAST_SAVE_TIME, mostRecentSaveTime);
        PlayerPrefs.SetString(LAST_SAVE_TIME, mostRecentSaveTime);
    }
}
