using System;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the lines of a DialogData one at a time, read from their localization keys in the current
/// language.
/// </summary>
public class DialogMenu : SimpleMenu<DialogMenu>
{
    [SerializeField] TextMeshProUGUI dialogText;
    [Tooltip("Covers the screen: a tap shows the next line, and after the last one closes the dialog")]
    [SerializeField] Button nextButton;

    string[] lines;
    int lineIndex;
    bool skipByTouch;

    void Start()
    {
        nextButton.onClick.AddListener(NextOrClose);
    }

    /// <summary>
    /// With skipByTouch false only the caller moves on, through Next and Hide.
    /// </summary>
    public static void Show(DialogData dialogData, bool skipByTouch)
    {
        Open();
        instance.SetDialog(dialogData, skipByTouch);
    }

    /// <summary>
    /// The player taps through the lines; emits once and completes when the dialog closes.
    /// </summary>
    public static IObservable<Unit> ShowAsObservable(DialogData dialogData)
    {
        Show(dialogData, true);
        return instance.OnClosedAsObservable();
    }

    void SetDialog(DialogData dialogData, bool skipByTouch)
    {
        lines = dialogData;
        lineIndex = 0;
        this.skipByTouch = skipByTouch;
        nextButton.interactable = skipByTouch;
        dialogText.text = lines.Length > 0 ? lines[0] : string.Empty;
    }

    /// <summary>
    /// Shows the next line; false, with nothing changed, when the last line is already shown.
    /// </summary>
    public bool Next()
    {
        if (lineIndex + 1 >= lines.Length)
            return false;

        dialogText.text = lines[++lineIndex];
        return true;
    }

    void NextOrClose()
    {
        if (!Next())
            Close();
    }

    public override void OnBackPressed()
    {
        if (skipByTouch)
            NextOrClose();
    }
}
