/*
 * Runs the intro scene's startup as one coroutine chain: an optional serial check, a short pause,
 * cloud save initialisation, then asynchronous loading of the next scene with a progress bar.
 * Start waits on each step in order, so the scene load never begins before cloud save reports that
 * it is ready. The cloud save service and the inventory come from dependency injection. Helpers
 * also pick the localization language from a saved preference or from the system language.
 */
using DG.Tweening;
using SdkIntegration.CloudSave;
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Zenject;

public class IntroScene : MonoBehaviour
{
    [Space]
    public Slider loadingBarSlider;

    [Space]
    public SerialValidation serialValidation;

    [Inject]
    private ICloudSave cloudSave;

    [Inject]
    private Inventory inventory;

    private IEnumerator Start()
    {
        // IsSerialRequired returns false, so the serial step is skipped and the sequence begins
        // with the pause.
        if (IsSerialRequired())
        {
            yield return StartCoroutine(ProcessSerialRoutine());
        }
        yield return new WaitForSeconds(2f);
        yield return StartCoroutine(ProcessCloudSave());
        yield return StartCoroutine(ProcessLoadGame());
    }

    private bool IsSerialRequired()
    {
        return false;
    }

    private IEnumerator ProcessSerialRoutine()
    {
        // An install that is already validated skips the panel. Otherwise the panel is shown and
        // the routine waits for the first success signal.
        if (serialValidation.AlreadyValidated())
        {
            yield break;
        }
        serialValidation.gameObject.SetActive(true);
        yield return serialValidation.OnValidationSucessAsObservable.ToYieldInstruction();
    }

    private IEnumerator ProcessCloudSave()
    {
        if (this.cloudSave.IsInitialised())
        {
            yield break;
        }
        bool initialized = false;
        // The delegate is declared as null first so that its own body can refer to it and
        // unsubscribe after the first call.
        VoxelBusters.NativePlugins.CloudServices.InitialiseCompletion initializeCompletion = null;
        initializeCompletion = delegate (bool _)
        {
            this.cloudSave.KeyValueStoreDidInitialiseEvent -= initializeCompletion;
            initialized = true;
        };
        // Subscribing before Initialise means a completion raised during the call is still caught.
        // The bool result is ignored, so the wait ends whether or not initialisation succeeded,
        // but only once the event fires.
        this.cloudSave.KeyValueStoreDidInitialiseEvent += initializeCompletion;
        this.cloudSave.Initialise();
        while (!initialized)
        {
            yield return null;
        }
    }

    private IEnumerator ProcessLoadGame()
    {
        this.serialValidation.gameObject.SetActive(false);
        this.loadingBarSlider.value = 0f;
        // Waits two seconds on a DOTween interval before the loading bar appears.
        yield return DOTween.Sequence().AppendInterval(2f).WaitForCompletion();
        this.loadingBarSlider.gameObject.SetActive(true);
        // Loads the scene at build index 2. After each frame the slider takes the operation's
        // progress, until the load completes.
        AsyncOperation op = SceneManager.LoadSceneAsync(2);
        while (!op.isDone)
        {
            yield return null;
            this.loadingBarSlider.value = op.progress;
        }
    }

    private void LoadCurrentLanguage()
    {
        // A saved language name takes priority. Without one, the system language is mapped to a
        // name.
        if (!PlayerPrefs.HasKey("Saved Language"))
        {
            Renbevan.LocalizationTool.LocalizationService.instance.SetCurrentLanguageByLanguageName(this.SystemLanguageToLocalizedFileName());
            return;
        }
        string savedLanguage = PlayerPrefs.GetString("Saved Language");
        Renbevan.LocalizationTool.LocalizationService.instance.SetCurrentLanguageByLanguageName(savedLanguage);
    }

    private string SystemLanguageToLocalizedFileName()
    {
        // Any language not listed, such as Dutch, falls back to English. The returned strings are
        // passed as language names to the localization service.
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Italian:
                return "Italian";
            case SystemLanguage.Russian:
                return "Russian";
            case SystemLanguage.Spanish:
                return "Spanish";
            case SystemLanguage.Portuguese:
                return "Portuguese";
            case SystemLanguage.French:
                return "French";
            case SystemLanguage.Korean:
                return "Korean";
            case SystemLanguage.Japanese:
                return "Japanese";
            case SystemLanguage.German:
                return "German";
            case SystemLanguage.ChineseSimplified:
                return "Chinese (Simplified)";
            case SystemLanguage.ChineseTraditional:
                return "Chinese (Traditional)";
        }
        return "English";
    }
}
