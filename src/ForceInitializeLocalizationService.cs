/*
 * Initialises the localization service with the assigned instance, then sets the current language.
 * A name saved under the "Saved Language" PlayerPrefs key takes priority; if none is saved, the
 * device's system language is mapped to a language name.
 */
using UnityEngine;

public class ForceInitializeLocalizationService : MonoBehaviour
{
    public Renbevan.LocalizationTool.LocalizationService instance;


    // Start is called before the first frame update
    void Start()
    {
        // Runs first because LoadCurrentLanguage then goes through the static
        // LocalizationService.instance.
        Renbevan.LocalizationTool.LocalizationService.ForceInitialization(instance);
        LoadCurrentLanguage();
    }


    void LoadCurrentLanguage()
    {
        if( PlayerPrefs.HasKey("Saved Language"))
        {
            string sLanguage = PlayerPrefs.GetString("Saved Language");
            Renbevan.LocalizationTool.LocalizationService.instance.SetCurrentLanguageByLanguageName(sLanguage);
        }
        else
        {
            Renbevan.LocalizationTool.LocalizationService.instance.SetCurrentLanguageByLanguageName(SystemLanguageToLocalizedFileName());
        }
    }


    /// <summary>
    /// Maps ten system languages to the names passed to SetCurrentLanguageByLanguageName.
    /// Portuguese gives "Portuguese", and any other value, Unknown included, falls back to
    /// "English".
    /// </summary>
    string SystemLanguageToLocalizedFileName() {
        switch (Application.systemLanguage) {
            case SystemLanguage.ChineseSimplified:      return "Chinese (Simplified)";
            case SystemLanguage.ChineseTraditional:     return "Chinese (Traditional)";
            case SystemLanguage.French:         return "French";
            case SystemLanguage.German:         return "German";
            case SystemLanguage.Italian:        return "Italian";
            case SystemLanguage.Japanese:       return "Japanese";
            case SystemLanguage.Korean:         return "Korean";
            case SystemLanguage.Portuguese:     return "Portuguese";
            case SystemLanguage.Russian:        return "Russian";
            case SystemLanguage.Spanish:        return "Spanish";

            default:
                return "English";
        }
    }
}
