/*
 * Keeps on-screen text and fonts in step with a chosen language. A LocalizationService asset holds
 * the Language assets and is loaded from a Resources folder the first time the static instance is
 * read. Each Language fills its phrase table from a CSV TextAsset through Parser and indexes it by
 * key on its first lookup. Components derived from LocalizeBehaviourBase fetch their key's phrase
 * and the language's custom font on Start. SetCurrentLanguage pushes a new language to those
 * components before raising OnCurrentLanguageChange.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using JetBrains.Annotations;

namespace Renbevan.LocalizationTool
{
#region MonoBehaviours

/// <summary>
/// Subclasses only write a given text or font into their UI element, while the mode and key checks
/// live here, so a derived Start must call base.Start for anything to be shown.
/// </summary>
public abstract class LocalizeBehaviourBase : MonoBehaviour
{
    public LocalizeMode mode;

    [Sirenix.OdinInspector.ValueDropdown("GetKeys")]
    [Sirenix.OdinInspector.OnValueChanged("CallUpdateText")]
    public string key;

    /// <summary>
    /// Fills the inspector dropdown from the default language's stored phase array, not its
    /// dictionary cache, so keys appear only once that array has been built or assigned.
    /// </summary>
    private string[] GetKeys() =>
        LocalizationService.instance.defaultLanguage.phases.Select(p => p.key).ToArray();

    protected virtual void Start()
    {
        CallUpdateFont();
        CallUpdateText();
    }


    public void CallUpdateFont()
    {
        if (mode != LocalizeMode.FontAndText && mode != LocalizeMode.FontOnly)
            return;

        var currentLanguage = LocalizationService.instance.currentLanguage;

        // A null font tells the subclass to restore the font its component started with.
        var font = currentLanguage.useCustomFont ? currentLanguage.customFont : null;

        UpdateFont(font);
    }

    [Sirenix.OdinInspector.Button("Update UI")]
    public void CallUpdateText()
    {
        if (mode != LocalizeMode.FontAndText && mode != LocalizeMode.TextOnly)
            return;

        // An empty key is logged and the displayed text is left as it was.
        if (string.IsNullOrEmpty(key))
        {
            Debug.LogErrorFormat(this, "Chave invalida: \"{0}\"", key);
            return;
        }

        // A key missing from the current language comes back as an empty phrase, because
        // Language.GetPhase only logs the miss; the next check catches that, so stale text stays
        // rather than being blanked.
        string keyText = LocalizationService.GetString(key);

        if (string.IsNullOrEmpty(keyText))
        {
            Debug.LogErrorFormat(this, "Corpo da traducão veio vazia: {0}", key);
            return;
        }

        UpdateText(keyText);
    }

    protected abstract void UpdateText(string text);
    protected abstract void UpdateFont([CanBeNull] TheFont font);
}

/// <summary>
/// Serializable key whose text is looked up again on every read of value, so it follows language
/// changes without any cache; the implicit conversion lets it stand where a string is expected.
/// </summary>
[Serializable]
public class LocalizedString
{
    public string key;

    public string value => LocalizationService.GetString(key);

    public static implicit operator string(LocalizedString s) => s.value;

    public override string ToString() => value;
}

[RequireComponent(typeof(Text))]
public class LocalizeText : LocalizeBehaviourBase
{
    Text m_Text;

    public Text text => m_Text ?? (m_Text = GetComponent<Text>());

    Font originalFont;

    /// <summary>
    /// Captured in Awake, which runs before the base Start, so UpdateFont already has a fallback on
    /// the very first refresh.
    /// </summary>
    private void Awake()
    {
        originalFont = text.font;
    }

    protected override void UpdateText(string text)
    {
        this.text.text = text;
    }

    /// <summary>
    /// Falls back to the captured font when the language has no custom font or its TheFont has no
    /// legacy Font set.
    /// </summary>
    protected override void UpdateFont(TheFont font)
    {
        if (font != null && font.unityFont != null)
        {
            text.font = font.unityFont;
        }
        else
        {
            text.font = originalFont;
        }
    }
}

[RequireComponent(typeof(TMPro.TextMeshProUGUI))]
public class LocalizeTMPText : LocalizeBehaviourBase
{
    TMPro.TextMeshProUGUI m_text;

    public TMPro.TextMeshProUGUI text => m_text ? m_text : (m_text = GetComponent<TMPro.TextMeshProUGUI>());

    TMPro.TMP_FontAsset originalFont;

    /// <summary>
    /// The original font is read before base.Start so the first UpdateFont can fall back to it.
    /// </summary>
    protected override void Start()
    {
        originalFont = text.font;
        base.Start();
    }

    protected override void UpdateText(string text)
    {
        this.text.text = text;
    }

    /// <summary>
    /// Prefers the language's TextMeshPro font, then the captured original; with neither, the font
    /// is left unchanged and an error is logged.
    /// </summary>
    protected override void UpdateFont(TheFont font)
    {
        if (font != null && font.textMeshProFont != null)
        {
            text.font = font.textMeshProFont;
        }
        else if (originalFont != null)
        {
            text.font = originalFont;
        }
        else
        {
            Debug.LogError("Incapaz de atualizar a fonte desse componente, ambas fontes originais e a recebida são nulas", this);
        }
    }
}

#endregion

#region ScriptableObject

/// <summary>
/// Phrase table for one language code, kept in m_storedPhases (parsed from source or assigned
/// through phases) and looked up through a dictionary built lazily from that array.
/// </summary>
[CreateAssetMenu(menuName = "Localization/Language file")]
public class Language : ScriptableObject
{
    [FormerlySerializedAs("defaultEditorLanguage")]
    public bool defaultLanguage;
    public string languageCode;
    [Sirenix.OdinInspector.ValidateInput("ValidateSource", "Only CSV and Folders are allowed", Sirenix.OdinInspector.InfoMessageType.Error)]
    public UnityEngine.Object source;

    public bool useCustomFont;
    public TheFont customFont;

    [Space]
    public bool enableLanguage = true;


    [Sirenix.OdinInspector.TableList]
    [SerializeField] [FormerlySerializedAs("m_cachedPhases")]
    Phase[] m_storedPhases;
    /// <summary>
    /// Set by the phases setter so BuildLocalStorage stops replacing code-assigned phrases with
    /// parsed ones; without SerializeField, Unity does not save it with the asset.
    /// </summary>
    bool useCustomStoredPhases;
    public Phase[] phases
    {
        get => m_storedPhases;

        set
        {
            useCustomStoredPhases = true;
            m_storedPhases = value;
        }
    }

    [Sirenix.OdinInspector.ReadOnly]
    [Sirenix.OdinInspector.HideInEditorMode]
    [Sirenix.OdinInspector.ShowInInspector]
    Dictionary<string, Phase> dictionaryPhases;


    public string GetString(string key) => GetPhase(key).phrase;

    /// <summary>
    /// An empty cache counts as unbuilt, so a language with no phrases rebuilds on every call. An
    /// unknown key does not throw: the exception is only logged and a phase with empty key and
    /// phrase is returned.
    /// </summary>
    public Phase GetPhase(string key)
    {
        if (dictionaryPhases == null || dictionaryPhases.Count == 0)
            CreateDictionaryCache();

        if (dictionaryPhases.TryGetValue(key, out Phase p))
            return p;

        Debug.LogError(new KeyNotFoundException(key));
        return new Phase(string.Empty, string.Empty);
    }


    [Sirenix.OdinInspector.Button(Sirenix.OdinInspector.ButtonSizes.Small)]
    void Export()
    {
    }

    /// <summary>
    /// Refreshes the stored array from source before indexing it; any exception is logged, not
    /// thrown, and dictionaryPhases keeps its previous value.
    /// </summary>
    public void CreateDictionaryCache()
    {
        try
        {
            BuildLocalStorage();

            dictionaryPhases = PhasesArrayToDictionary(phases);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    [Sirenix.OdinInspector.Button(Sirenix.OdinInspector.ButtonSizes.Small)]
    public void BuildLocalStorage()
    {
        if (!useCustomStoredPhases && source != null)
            m_storedPhases = SourceToPhrases();
    }


    public Phase[] SourceToPhrases()
    {
        // A TextAsset is parsed with ';' unless its first line is a sep= definition; any other
        // source object yields no phrases.
        return source is TextAsset csv ? Parser.Parse(csv.text) : new Phase[0];
    }

    public Dictionary<string, Phase> PhasesArrayToDictionary(Phase[] phases)
    {
        // Duplicate keys keep their first occurrence: keys a, b, a give a two-entry dictionary
        // whose a is the earlier phase.
        return phases.GroupBy(p => p.key).Select(p => p.First()).ToDictionary(p => p.key);
    }
}

[Serializable]
public class TheFont
{
    public Font unityFont;
    public TMPro.TMP_FontAsset textMeshProFont;
}


/// <summary>
/// The asset must be named LocalizationService, the name LoadService passes to Resources.Load.
/// </summary>
[CreateAssetMenu(menuName = "Localization/Service", fileName = nameof(LocalizationService))]
public class LocalizationService : ScriptableObject
{
	#region Fields
    [FormerlySerializedAs("m_cachedLanguages")]
    [SerializeField]
    Language[] m_storedLanguages;

	[SerializeField]
	Language m_defaultLanguage;

	[SerializeField]
	Language m_currentLanguage;

    static LocalizationService m_instance;
	#endregion

	#region Events
	public event Action<Language> OnCurrentLanguageChange;
	#endregion

	#region Type Properties
	/// <summary>
	/// Unity's object truthiness treats a destroyed asset as missing, and a failed load stores
	/// null, so each later read tries Resources again.
	/// </summary>
	public static LocalizationService instance
	{
		get => m_instance ? m_instance : m_instance = LoadService();
        set => m_instance = value;
	}
	#endregion

	#region Properties
	public Language defaultLanguage
	{
		// Caches the first stored language flagged defaultLanguage; LINQ First throws
		// InvalidOperationException when none is flagged.
		get => m_defaultLanguage ? m_defaultLanguage : (m_defaultLanguage = GetAllLanguages().First(lang => lang.defaultLanguage));
		set => m_defaultLanguage = value;
	}

	public Language currentLanguage
	{
		// Falls back to the default while unset, so assigning null reverts to it.
		get => m_currentLanguage ? m_currentLanguage : defaultLanguage;
		set => m_currentLanguage = value;
	}
	#endregion

	#region Type Methods
	public static LocalizationService LoadService()
    {
        var service = Resources.Load<LocalizationService>(nameof(LocalizationService));

        if (service == null)
        {
            var exception = new FileNotFoundException("LocalizationService file not found at Resources folder");

            Debug.LogException(exception);

            return null;
        }

        Debug.Log("Localization Service Initialized");

        return service;
    }

    public static void ForceInitialization(LocalizationService newInstance)
    {
        m_instance = newInstance;
        Debug.Log("Localization Service Initialized By Force");
    }

    public static string GetString(string key) => instance.currentLanguage.GetString(key);

    /// <summary>
    /// Checks the current language, then the stored ones in order. An unknown code throws
    /// KeyNotFoundException, whereas an unknown key only yields an empty phrase.
    /// </summary>
    public string GetString(string key, string languageCode)
    {
		if (currentLanguage.languageCode == languageCode)
			return currentLanguage.GetString(key);

		var languages = GetAllLanguages();
		for (int i = 0; i < languages.Length; i++)
		{
			if (languages[i].languageCode == languageCode)
				return languages[i].GetString(key);
		}
		throw new KeyNotFoundException(languageCode);
	}
    #endregion

    #region Methods
    /// <summary>
    /// An unknown code gives null, so currentLanguage falls back to the default and
    /// OnCurrentLanguageChange listeners receive null.
    /// </summary>
    public void SetCurrentLanguage(string languageCode)
    {
        var language = GetAllLanguages().FirstOrDefault(lang => lang.languageCode == languageCode);

        SetCurrentLanguage(language);
    }

    /// <summary>
    /// Components refresh after the assignment and the event fires last, so listeners run once text
    /// and fonts have changed; FindObjectsOfType returns only components on active objects.
    /// </summary>
    public void SetCurrentLanguage(Language language)
    {
        currentLanguage = language;

        foreach (var item in FindObjectsOfType<LocalizeBehaviourBase>())
        {
            item.CallUpdateText();
            item.CallUpdateFont();
        }

        OnCurrentLanguageChange?.Invoke(language);
    }

    public Language[] GetAllLanguages() => m_storedLanguages;

    public string[] GetAllLanguageCodes() => GetAllLanguages().Select(lang => lang.languageCode).ToArray();

    [Sirenix.OdinInspector.Button(Sirenix.OdinInspector.ButtonSizes.Small)]
    public void BuildLanguageStorage()
    {
        m_storedLanguages = GetAllLanguages();
    }

    /// <summary>
    /// Refreshes text only; fonts keep whatever the last font refresh set.
    /// </summary>
    [Sirenix.OdinInspector.Button(Sirenix.OdinInspector.ButtonSizes.Small)]
    public void ChangeAllUI()
    {
        foreach (var item in FindObjectsOfType<LocalizeBehaviourBase>())
        {
            if (item != null)
            {
                item.CallUpdateText();
            }
        }
    }

    public void SetCurrentLanguageByLanguageName(string languageName)
    {
        // Matches the asset's object name, not its language code; no match leaves the language
        // unchanged and raises no event.
        var language = m_storedLanguages.FirstOrDefault(lang => lang.name == languageName);

        if (language != null)
            SetCurrentLanguage(language);
    }

    #endregion
}
#endregion

#region Helpers

public static class MyUtility
{
    public static T[] GetAllAssets<T>() where T : UnityEngine.Object
    {
        return new T[0];
    }
}

#endregion Helpers

}
