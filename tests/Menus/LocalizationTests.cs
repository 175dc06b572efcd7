// Issue 12 job 1: the localization tool over the game's LocalizationService asset and its phrase files.
using System.Collections.Generic;
using System.Linq;
using ApplicationSetup.Stages;
using NUnit.Framework;
using Renbevan.LocalizationTool;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class LocalizationTests : MainMenuSceneFixture
{
    /// <summary>
    /// The static instance of the service, which the tests switch between languages.
    /// </summary>
    static LocalizationService Service => LocalizationService.instance;

    [Test]
    public void Parser_ReadsTheSeparatorLineEscapedNewLinesAndColumnsAndWritesThemBack()
    {
        // The first line names the separator. Columns are trimmed, so " Level " becomes "Level".
        // Blank lines are skipped, an escaped \n becomes a newline, and a missing third column
        // reads as empty.
        var phases = Parser.Parse("sep=|\nGeneric/level| Level |before a number\n\nClue|one\\ntwo");
        Assert.AreEqual(new[] { new Phase("Generic/level", "Level", "before a number"), new Phase("Clue", "one\ntwo", "") }, phases);
        // Writing the phrases back and parsing them again gives the same phrases. The text written
        // uses ';', though '|' was read.
        Assert.AreEqual(phases, Parser.Parse(Parser.ToText(phases)));
        StringAssert.StartsWith("sep=;", Parser.ToText(phases));
    }

    [Test]
    public void LocalizationService_ServesTheShippedLanguagesAndSwitchesThem()
    {
        // The static instance is the asset loaded from Resources.
        Assert.AreSame(Resources.Load<LocalizationService>("LocalizationService"), Service);
        // Languages come in the order English, Portuguese, so index 1 is Portuguese.
        Assert.AreEqual(new[] { "English", "Portuguese" }, Service.GetAllLanguages().Select(language => language.name));
        Assert.AreSame(Service.defaultLanguage, Service.currentLanguage);
        var portuguese = Service.GetAllLanguages()[1];
        // A language's phrases are what its source text asset parses to.
        Assert.AreEqual(Parser.Parse(((TextAsset)portuguese.source).text), portuguese.SourceToPhrases());
        // A LocalizeText label on a legacy Text; after a frame it shows the current English line.
        var label = new GameObject("Label", typeof(Text)).AddComponent<LocalizeText>();
        label.key = "Misc/close";
        Host.Frame();
        Assert.AreEqual(new[] { "Close", "Fechar" }, new[] { label.text.text, Service.GetString("Misc/close", "pt") });

        Renbevan.LocalizationTool.Language changed = null;
        // The event passes the new language. Switching by "pt" finds Portuguese and relabels live
        // labels at once.
        Service.OnCurrentLanguageChange += language => changed = language;
        Service.SetCurrentLanguage("pt");
        Assert.AreSame(portuguese, changed);
        Assert.AreEqual("Fechar", label.text.text);
        Assert.AreEqual("\"Não abra o porão. Não importa o que ouvir.\"\nMãe", LocalizationService.GetString("Clues/home 2 body"));
        Assert.AreEqual("Capítulo", (string)new LocalizedString { key = "Generic/chapt" });
        // A label emptied by hand is refilled by ChangeAllUI from the current language.
        label.text.text = "";
        Service.ChangeAllUI();
        Assert.AreEqual("Fechar", label.text.text);
        // An unknown key gives an empty string.
        Assert.AreEqual("", LocalizationService.GetString("No such key"));
    }

    [Test]
    public void LocalizeComponents_FollowTheirModeAndTheLanguagesCustomFont()
    {
        // A language built in the test with a custom font and a single phrase, used to check each
        // mode.
        var custom = ScriptableObject.CreateInstance<Renbevan.LocalizationTool.Language>();
        custom.useCustomFont = true;
        custom.customFont = new TheFont { unityFont = new Font(), textMeshProFont = ScriptableObject.CreateInstance<TMP_FontAsset>() };
        custom.phases = new[] { new Phase("Misc/ok", "Ладно") };
        var text = Localize<LocalizeText>(LocalizeMode.TextOnly);
        var tmpFont = Localize<LocalizeTMPText>(LocalizeMode.FontOnly);
        var tmp = Localize<LocalizeTMPText>(LocalizeMode.FontAndText);
        var originalFont = tmp.text.font;
        Host.Frame();

        Service.SetCurrentLanguage(custom);
        // TextOnly and FontAndText take the phrase; FontOnly keeps "keep". The TextOnly label's
        // font stays null, while the other two take the custom TMP font.
        Assert.AreEqual(new[] { "Ладно", "keep", "Ладно" }, new[] { text.text.text, tmpFont.text.text, tmp.text.text });
        Assert.AreEqual(new Object[] { null, custom.customFont.textMeshProFont, custom.customFont.textMeshProFont }, new Object[] { text.text.font, tmpFont.text.font, tmp.text.font });
        Service.SetCurrentLanguage("en");
        // Back in English, the label's text and its first font are restored.
        Assert.AreEqual(new[] { "OK", originalFont.name }, new[] { tmp.text.text, tmp.text.font.name });
    }

    static T Localize<T>(LocalizeMode mode) where T : LocalizeBehaviourBase
    {
        // LocalizeText gets a legacy Text and any other type gets a TextMeshProUGUI. TMP labels
        // start with "keep" and a known font, so a test can see what a mode leaves alone.
        var go = new GameObject(mode.ToString(), typeof(T) == typeof(LocalizeText) ? typeof(Text) : typeof(TextMeshProUGUI));
        var label = go.GetComponent<Graphic>();
        if (label is TMP_Text tmp)
            (tmp.text, tmp.font) = ("keep", Resources.Load<TMP_FontAsset>("Fonts & Materials/LiberationSans SDF"));
        var localize = go.AddComponent<T>();
        (localize.mode, localize.key) = (mode, "Misc/ok");
        return localize;
    }

    [Test]
    public void Languages_HoldEveryKeyTheGameAsksFor()
    {
        var keys = new List<string>
        {
            "YesNo Dialog/exit level", "YesNo Dialog/restart", "YesNo Dialog/purchase", "Misc/no network", "Generic/chapt", "Generic/level", "Generic/turns",
            "Share/message", "Notification/daily reward 1", "Notification/daily reward 2", "Notification/life production ready",
        };
        keys.AddRange(new[] { "title", "body", "never", "later", "yes" }.Select(key => "AppEvaluation/" + key));
        keys.AddRange(Enumerable.Range(1, 9).Select(i => "Notification/callback to game " + i));
        keys.AddRange(Enumerable.Range(1, 5).Select(i => "Notification/life production " + i));
        // Adds each stage's clue title and body keys and each chapter's title key, read from their
        // private fields.
        foreach (var chapter in Resources.Load<AllStages>("AllStages").chapters)
            keys.AddRange(chapter.stages.SelectMany(stage => new[] { Field<string>(stage.clueFile, "titleKey"), Field<string>(stage.clueFile, "bodyKey") }).Append(Field<string>(chapter, "m_title")));
        // The keys the assets hold: dialogs, and the prefabs' localized labels, strings and dialogs.
        keys.AddRange(Resources.LoadAll<DialogData>("").SelectMany(dialog => dialog.dialogs).Select(line => line.key));
        // Every component of every prefab, inactive children included. Localize labels give their
        // key, and any field holding a LocalizedString, an array of them or a DialogData gives its
        // keys.
        foreach (var component in Resources.LoadAll<GameObject>("").SelectMany(prefab => prefab.GetComponentsInChildren<Component>(true)))
        {
            if (component is LocalizeBehaviourBase label) keys.Add(label.key);
            foreach (var field in component.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
            {
                var value = field.GetValue(component);
                // A field of any other type becomes a one-element array holding null, which the
                // next line filters out.
                var strings = value as LocalizedString[] ?? (value as DialogData)?.dialogs ?? new[] { value as LocalizedString };
                keys.AddRange(strings.Where(s => s != null).Select(s => s.key));
            }
        }
        // Every language must hold every distinct key; a failure is labelled with the language's
        // name.
        foreach (var language in Service.GetAllLanguages())
            CollectionAssert.IsSubsetOf(keys.Distinct(), language.SourceToPhrases().Select(phase => phase.key), language.name);
    }
}
