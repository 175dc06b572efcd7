/*
 * Persistent player state (life, money, bullets, pistol, tutorials, daily reward, per-stage scores
 * and purchased chapters), stored as JSON in PlayerPrefs under playerPrefsKey. Property setters
 * change the backing field, notify the matching subject where one exists, and call AutoSave, which
 * saves only while autoSave is true. Save serializes the fields and raises OnSave. The static Load
 * reads the JSON back, or builds a fresh inventory when the key is absent, and reattaches the key,
 * which is not part of the JSON.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;
using Zenject;

[Serializable]
public class Inventory : IInventory, ISaveData
{
    public const string DefaultPlayerPrefsKey = "inventory";
    

    /// <summary>
    /// NonSerialized, so it stays out of the JSON; Load sets it again after deserializing.
    /// </summary>
    [NonSerialized]
    [ShowInInspector]
    public string playerPrefsKey;

    /// <summary>
    /// Inspector edits bypass the property setters, so these hooks forward them to the same
    /// subjects that code changes notify; no auto-save happens for them.
    /// </summary>
    [OnValueChanged(nameof(InvokeLifeSubject), false)]
    [Delayed]
    public int m_life;

    [OnValueChanged(nameof(InvokeMoneySubject), false)]
    [Delayed]
    public int m_money;

    [OnValueChanged(nameof(InvokeBulletsSubject), false)]
    [Delayed]
    public int m_bullets;

    [SerializeField, ListDrawerSettings(Expanded = false)] private List<StageScoreData> m_stageData;
    [SerializeField, ListDrawerSettings(Expanded = false)] private List<HardcoreMode.HardcoreScoreData> m_hardcoreStageData;
    [SerializeField] private string m_lastDailyReward;
    [SerializeField] private bool m_gotPistol;
    [SerializeField] private int m_dailyRewardCount;
    [SerializeField] private bool m_infiniteLives;
    [SerializeField] private bool m_tutorial_GameMechanics;
    [SerializeField] private bool m_tutorial_MenuNavigation;
    [SerializeField] private List<int> m_purchacedChapters = new List<int>();

    private readonly Subject<int> lifeSubject;
    private readonly Subject<int> moneySubject;
    private readonly Subject<int> bulletsSubject;
    private readonly Subject<bool> gotPistolSubject;

    /// <summary>
    /// When false, setters still change state and notify, but PlayerPrefs is written only by an
    /// explicit Save.
    /// </summary>
    [NonSerialized]
    public bool autoSave = true;

    public event Action OnSave;

    public Inventory() : this(string.Empty, true)
    {
    }

    public Inventory(string playerPrefsKey, bool autoSave = true)
    {
        this.playerPrefsKey = playerPrefsKey;
        this.autoSave = autoSave;
        m_stageData = new List<StageScoreData>();
        m_hardcoreStageData = new List<HardcoreMode.HardcoreScoreData>();
        lifeSubject = new Subject<int>();
        moneySubject = new Subject<int>();
        bulletsSubject = new Subject<int>();
        gotPistolSubject = new Subject<bool>();
    }

    public bool tutorialGameMechanics
    {
        get
        {
            return m_tutorial_GameMechanics;
        }
        set
        {
            m_tutorial_GameMechanics = value;
            AutoSave();
        }
    }

    public bool tutorialMenuNavigation
    {
        get
        {
            return m_tutorial_MenuNavigation;
        }
        set
        {
            m_tutorial_MenuNavigation = value;
            AutoSave();
        }
    }

    public int dailyRewardCount
    {
        get
        {
            return m_dailyRewardCount;
        }
        set
        {
            m_dailyRewardCount = value;
            AutoSave();
        }
    }

    public DateTime lastDailyReward
    {
        get
        {
            // An empty or unparsable stored value reads as the current time, not as a past date.
            return DateTime.TryParse(m_lastDailyReward, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dateTime) ? dateTime : DateTime.Now;
        }
        set
        {
            m_lastDailyReward = value.ToString(CultureInfo.InvariantCulture);
            AutoSave();
        }
    }

    public StageScoreData[] stageData
    {
        // Both accessors copy, so edits to a returned or passed-in array do not reach the stored
        // list.
        get { return m_stageData.ToArray(); }
        set { m_stageData = new List<StageScoreData>(value); }
    }

    public HardcoreMode.HardcoreScoreData[] hardcoreStageData
    {
        get { return m_hardcoreStageData.ToArray(); }
        set { m_hardcoreStageData = new List<HardcoreMode.HardcoreScoreData>(value); }

    }

    public int bullets
    {
        get
        {
            return m_bullets;
        }
        set
        {
            // An equal value returns early, with no notification and no save.
            if (value == m_bullets)
            {
                return;
            }

            m_bullets = value;
            bulletsSubject.OnNext(value);
            AutoSave();
        }
    }

    public int life
    {
        get
        {
            // With infinite lives the getter reports 999 and the setter ignores changes, leaving
            // m_life as stored.
            return hasInfiniteLives ? 999 : m_life;
        }
        set
        {
            if (hasInfiniteLives || value == m_life)
            {
                return;
            }

            m_life = value;
            lifeSubject.OnNext(value);
            AutoSave();
        }
    }

    public int money
    {
        get
        {
            return m_money;
        }
        set
        {
            if (value == m_money)
            {
                return;
            }

            m_money = value;
            moneySubject.OnNext(value);
            AutoSave();
        }
    }

    public bool gotPistol
    {
        get { return m_gotPistol; }
        set
        {
            if (m_gotPistol == value)
            {
                return;
            }

            m_gotPistol = value;
            gotPistolSubject.OnNext(value);
            AutoSave();
        }
    }

    public bool hasInfiniteLives
    {
        get { return m_infiniteLives; }
        set
        {
            // This changes what life reports without sending a life notification.
            m_infiniteLives = value;
            AutoSave();
        }
    }

    public int[] purchacedChapter
    {
        get
        {
            return m_purchacedChapters.ToArray();
        }
    }

    public void AddScoreData(StageScoreData scoreData)
    {
        var scoreDataIndex = m_stageData.FindIndex(s => s.levelIndex == scoreData.levelIndex);
        if (scoreDataIndex >= 0)
        {
            // Keeps the best score per level: with 100 stored, a new 80 keeps 100 and a new 120
            // replaces it; an equal score keeps the stored entry.
            if (scoreData.score > m_stageData[scoreDataIndex].score)
            {
                m_stageData[scoreDataIndex] = scoreData;
            }
        }
        else
        {
            m_stageData.Add(scoreData);
        }

        AutoSave();
    }

    public void AddScoreData(HardcoreMode.HardcoreScoreData hardcoreScoreData)
    {
        var scoreDataIndex = m_hardcoreStageData.FindIndex(s => s.levelBuildIndex == hardcoreScoreData.levelBuildIndex);
        if (scoreDataIndex >= 0)
        {
            var oldScoreData = m_hardcoreStageData[scoreDataIndex];
            // Merge receives the new data first and the stored data second.
            m_hardcoreStageData[scoreDataIndex] = HardcoreMode.HardcoreScoreData.Merge(hardcoreScoreData, oldScoreData);
        }
        else
        {
            m_hardcoreStageData.Add(hardcoreScoreData);
        }

        AutoSave();
    }

    public void AddNewPurchacedChapter(int chapterID)
    {
        // A chapter ID already in the list is ignored, with no save.
        if(m_purchacedChapters.Contains(chapterID))
        {
            return;
        }
        m_purchacedChapters.Add(chapterID);
        AutoSave();
    }

    private void AutoSave()
    {
        if (autoSave)
        {
            Save();
        }
    }

    [Button]
    public void Save()
    {
        // JsonUtility writes the public and SerializeField fields; fields marked NonSerialized are
        // left out.
        var saveJson = JsonUtility.ToJson(this);
        PlayerPrefs.SetString(playerPrefsKey, saveJson);
        OnSave?.Invoke();
    }

    public static Inventory Load(string playerPrefsKey = "inventory")
    {
        if (!PlayerPrefs.HasKey(playerPrefsKey))
        {
            return new Inventory(playerPrefsKey, true);
        }

        string inventoryJson = PlayerPrefs.GetString(playerPrefsKey);
        // Logs the full stored JSON on every load.
        Debug.Log("Inventario inicializado: " + inventoryJson);
        var inventory = JsonUtility.FromJson<Inventory>(inventoryJson);
        inventory.playerPrefsKey = playerPrefsKey;
        return inventory;
    }
    
    /// <summary>
    /// These helpers go through the properties, so each change notifies subscribers and may
    /// auto-save.
    /// </summary>
    public void AddMoney(int amount)
    {
        money += amount;
    }

    public void SpendMoney(int amount)
    {
        money -= amount;
    }

    public void AddBullet(int amount)
    {
        bullets += amount;
    }

    public void SpendBullet(int amount)
    {
        bullets -= amount;
    }

    public IObservable<int> LifeAsObservable()
    {
        return lifeSubject;
    }

    public IObservable<int> MoneyAsObservable()
    {
        return moneySubject;
    }

    public IObservable<int> BulletsAsObservable()
    {
        return bulletsSubject;
    }

    public IObservable<bool> GotPistolAsObservable()
    {
        return gotPistolSubject;
    }

    private void InvokeLifeSubject(int newLife)
    {
        lifeSubject.OnNext(newLife);
    }

    private void InvokeMoneySubject(int newMoney)
    {
        moneySubject.OnNext(newMoney);
    }

    private void InvokeBulletsSubject(int newBullets)
    {
        bulletsSubject.OnNext(newBullets);
    }
}
