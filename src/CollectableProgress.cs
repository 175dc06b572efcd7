/*
 * Holds the collected keys as a list stored in PlayerPrefs as one '|'-joined string. The
 * constructor loads it, runs the migration when the cloud save calls for it and then saves.
 * StoreKey adds unseen keys, saves and raises OnProgressReported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CollectableProgress : ICollectableProgress
{
    public List<string> keyList = new List<string>();

    public const string SAVE_KEY = "collectableProgress";
    
    public CollectableProgress(CollectableMigration collectableMigration)
    {
        // Loading first lets Migrate skip keys that are already saved.
        Load();

        if (collectableMigration.RequireMigration())
        {
            collectableMigration.Migrate(this);
            Save();
        }

    }

    public event Action<string> OnProgressReported;

	private void Load()
    {
		string completeSave = PlayerPrefs.GetString(SAVE_KEY, string.Empty);
		if (!string.IsNullOrEmpty(completeSave))
        {
			keyList = completeSave.Split('|').ToList();
		}
	}

    public void Save()
    {
        string completeSave = string.Join("|", keyList.ToArray());
        PlayerPrefs.SetString(SAVE_KEY, completeSave);
    }

    public void StoreKey(string key)
    {
        // Duplicates return early, with no save and no event.
        if(HasKey(key))
        {
            return;
        }
        keyList.Add(key);
        Save();
        OnProgressReported?.Invoke(key);
    }

	public bool HasKey(string key)
	{
		return keyList.Contains(key);
	}
}
