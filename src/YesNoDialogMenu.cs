using System;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks a yes or no question; the answer is given after the dialog has closed. Back answers no.
/// </summary>
public class YesNoDialogMenu : Menu<YesNoDialogMenu>
{
    [SerializeField] TextMeshProUGUI messageText;
    [SerializeField] Button yesButton;
    [SerializeField] Button noButton;

    Action<bool> answer;

    void Start()
    {
        yesButton.onClick.AddListener(() => Answer(true));
        noButton.onClick.AddListener(() => Answer(false));
    }

    public static void Show(string message, Action<bool> answer)
    {
        Open();
        instance.messageText.text = message;
        instance.answer = answer;
    }

    /// <summary>
    /// Opens the dialog on subscribe; emits the answer and completes.
    /// </summary>
    public static IObservable<bool> ShowAsObservable(string message)
    {
        return Observable.Create<bool>(observer =>
        {
            Show(message, yes =>
            {
                observer.OnNext(yes);
                observer.OnCompleted();
            });
            return Disposable.Empty;
        });
    }

    void Answer(bool yes)
    {
        // Taken before Close, so a callback that asks a new question is not answered twice.
        var callback = answer;
        answer = null;
        Close();
        callback?.Invoke(yes);
    }

    public override void OnBackPressed()
    {
        Answer(false);
    }
}
