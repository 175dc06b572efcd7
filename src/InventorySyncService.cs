using System;
using System.Globalization;
using SdkIntegration.CloudSave;
using UnityEngine;
using Zenject;

/// <summary>
/// Keeps the inventory in step with cloud save the way CollectableProgressSyncService does for
/// the clues: the newest save, by its saved time, wins.
/// </summary>
public class InventorySyncService : IInitializable
{
    private readonly ICloudSave cloudSave;
    private readonly Inventory inventory;

    public InventorySyncService(ICloudSave cloudSave, Inventory inventory)
    {
        this.cloudSave = cloudSave;
        this.inventory = inventory;
    }

    public const string SAVE_SLOT = "inventory";
    public const string LAST_SAVE_TIME = "SyncInventory.lastSaveTime";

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

        // Every local save pushes the whole inventory to the cloud.
        inventory.OnSave += PushDataToServer;
    }

    public DateTime GetServerSaveTime()
    {
        return DateTime.TryParse(cloudSave.GetString(LAST_SAVE_TIME), CultureInfo.InvariantCulture, DateTimeStyles.None, out var dateTime) ? dateTime : default(DateTime);
    }

    public DateTime GetLocalSaveTime()
    {
        return DateTime.TryParse(PlayerPrefs.GetString(LAST_SAVE_TIME), CultureInfo.InvariantCulture, DateTimeStyles.None, out var dateTime) ? dateTime : default(DateTime);
    }

    public bool IsServerDataFresh()
    {
        return GetServerSaveTime() > GetLocalSaveTime();
    }

    public void TryLoadFromServer()
    {
        if (!IsServerDataFresh())
            return;

        var json = cloudSave.GetString(SAVE_SLOT);
        if (string.IsNullOrEmpty(json))
            return;

        try
        {
            // Overwritten in place, so everything that holds the inventory sees the cloud data;
            // the fields are written directly, so no setter saves or pushes the load back.
            JsonUtility.FromJsonOverwrite(json, inventory);
            PlayerPrefs.SetString(inventory.playerPrefsKey, json);
            PlayerPrefs.SetString(LAST_SAVE_TIME, cloudSave.GetString(LAST_SAVE_TIME));
        }
        catch (Exception ex)
        {
            Debug.LogException(new Exception("Erro ao carregar o inventario do servidor", ex));
        }
    }

    public void PushDataToServer()
    {
        var mostRecentSaveTime = DateTime.Now.ToString(CultureInfo.InvariantCulture);
        cloudSave.SetString(SAVE_SLOT, JsonUtility.ToJson(inventory));
        cloudSave.SetString(LAST_SAVE_TIME, mostRecentSaveTime);
        PlayerPrefs.SetString(LAST_SAVE_TIME, mostRecentSaveTime);
    }
}
