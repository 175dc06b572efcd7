/*
 * Rebuilds the language list at start with one button per language known to the localization
 * service, sorted by name, and colors the current language's button differently. Clicking a button
 * switches the language, saves its name in PlayerPrefs and recolors every button.
 */
using System.Linq;
using Renbevan.LocalizationTool;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class LanguagesMenu : SimpleMenu<LanguagesMenu>
{
    public Color currentLanguageColor;
    public Color defaultColor;

    [Space]
    public Transform languagesContainer;
    public Button languageButtonPrefab;

    [Space]
    public Button okButton;

    Button[] buttons;


    void Start()
    {
        okButton.onClick.AddListener(Close);

        // Removes any children already in the container so only generated buttons remain; looping
        // downward keeps each index valid.
        for (int i = languagesContainer.childCount - 1; i >= 0; i--)
        {
            Destroy(languagesContainer.GetChild(i).gameObject);
        }

        // Sorted with the default string comparer, so button order is alphabetical by name.
        var languageNames = (from language in LocalizationService.instance.GetAllLanguages() select language.name).OrderBy(s => s).ToArray();

        buttons = new Button[languageNames.Length];

        for (int i = 0; i < languageNames.Length; i++)
        {
            // Copied into a loop-local variable so each click handler captures its own name rather
            // than the shared index.
            string languageName = languageNames[i];
            var button = buttons[i] = Instantiate(languageButtonPrefab, languagesContainer, false);
            button.GetComponentInChildren<TextMeshProUGUI>().text = languageName;
            button.onClick.AddListener(() => SetLanguage(languageName));
        }

        UpdateCurrentLanguageTextColor();
    }


    void UpdateCurrentLanguageTextColor()
    {
        var currentLanguage = LocalizationService.instance.currentLanguage;

        foreach (Button button in buttons)
        {
            TextMeshProUGUI text = button.GetComponentInChildren<TextMeshProUGUI>();

            // Matching is by the displayed text, so a button is highlighted only if its label
            // equals the current language's name exactly.
            text.color = text.text == currentLanguage.name ? currentLanguageColor : defaultColor;
        }
    }


    void SetLanguage(string languageName)
    {
        LocalizationService.instance.SetCurrentLanguageByLanguageName(languageName);
        PlayerPrefs.SetString("Saved Language", languageName);
        UpdateCurrentLanguageTextColor();
    }
}
