using System;
using System.IO;
using Renbevan.LocalizationTool;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The LocalizationService asset and its languages. Each language's phrases are a text file in the
/// parser's format (Localization/&lt;language&gt;.txt, copied beside the game), its source as a
/// TextAsset, the way Unity imports a CSV; the language parses it on its first lookup. English is
/// the default; the asset names are the ones ForceInitializeLocalizationService maps to.
/// </summary>
public static class LocalizationAssets
{
    [ResourceAsset("LocalizationService")]
    static Object Service()
    {
        return ScriptableObject.CreateInstance<LocalizationService>()
            .Set("m_storedLanguages", new[] { NewLanguage("English", "en", true), NewLanguage("Portuguese", "pt", false) });
    }

    static Renbevan.LocalizationTool.Language NewLanguage(string name, string code, bool isDefault)
    {
        var language = ScriptableObject.CreateInstance<Renbevan.LocalizationTool.Language>();
        language.name = name;
        language.languageCode = code;
        language.defaultLanguage = isDefault;
        language.source = Resources.Load<TextAsset>("Localization/" + name);
        return language;
    }

    [ResourceAsset("Localization/English")]
    static Object English() { return PhraseFile("English"); }

    [ResourceAsset("Localization/Portuguese")]
    static Object Portuguese() { return PhraseFile("Portuguese"); }

    static TextAsset PhraseFile(string language)
    {
        return new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Localization", language + ".txt")));
    }
}
