/*
 * Shows a localized promotional image once per bundle version, either at startup or once the
 * tutorials are done. Start shows it at once when both tutorial flags are set. Otherwise it waits
 * for tutorialMenuNavigation to become true, then two more seconds. After the image is shown, the
 * current bundle version is saved, so later launches of the same build skip it.
 */
using System;
using DG.Tweening;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;
using Zenject;

public class ShowContentAtStartup : MonoBehaviour
{
    public const string VERSION_CODE_FIELD = "last bundle version code";

    [Inject] private BuildInfo info;
    [Inject] private Inventory inventory;

    void Start()
    {
        if (inventory.tutorialGameMechanics && inventory.tutorialMenuNavigation)
        {
            TryShowContent();
        }
        else
        {
            // ObserveEveryValueChanged polls the flag each frame, First ends the stream once the
            // flag turns true, and AddTo cancels the wait if this object is destroyed.
            inventory.ObserveEveryValueChanged(inv => inv.tutorialMenuNavigation)
                .First(isDone => isDone)
                .Delay(TimeSpan.FromSeconds(2))
                .Subscribe(_ => TryShowContent())
                .AddTo(this);
        }
    }

    public bool HasContentToShow()
    {
        string currentBundle = info.bundleVersion;
        string lastBundleShown = PlayerPrefs.GetString(VERSION_CODE_FIELD);
        // Example: with nothing saved, or 1.2 saved while the current version is 1.3, the image
        // shows; with 1.3 saved and current, it is skipped.
        return string.IsNullOrEmpty(lastBundleShown) || currentBundle != lastBundleShown;
    }

    public bool TryShowContent()
    {
        if (HasContentToShow())
        {
            ShowContent();
            return true;
        }
        return false;
    }

    [Button(ButtonSizes.Small)]
    public void ShowContent()
    {
        string language;

        switch (Application.systemLanguage)
        {
            case SystemLanguage.Spanish:    language = "ES"; break;
            case SystemLanguage.Portuguese: language = "PT"; break;
            case SystemLanguage.German:     language = "GER"; break;
            case SystemLanguage.French:     language = "FR"; break;
            case SystemLanguage.Italian:    language = "IT"; break;
            case SystemLanguage.Russian:    language = "RU"; break;
            default:                        language = "EN"; break;
        }
            
        Sprite s = Resources.Load<Sprite>("doublecoins/" + language);
        ShowImageMenu.Show(s);
        PlayerPrefs.SetString("last bundle version code", info.bundleVersion);
    }
}
