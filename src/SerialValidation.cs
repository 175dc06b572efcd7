/*
 * Shows a code entry panel, sends the trimmed code to a remote redeem service, and records a
 * successful redemption in PlayerPrefs. The button starts a request, and the response decides
 * between raising the success event and showing an error. AlreadyValidated reads the stored flag
 * so later launches can skip the panel. Other code can wait for success through an observable that
 * completes after the first signal.
 */
using System;
using System.Collections;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class SerialValidation : MonoBehaviour
{
    private const string DRAMLO_URL = "http://dreamlo.com/pc/YOUR_DREAMLO_PRIVATE_CODE/redeem/";

    private const string VALIDATION_PLAYER_PREFS = "super secure code validation";

    public TextMeshProUGUI errorText;

    public TMP_InputField inputField;

    public Button tryValidateButton;

    public event Action OnValidationSucess;

    public IObservable<Unit> OnValidationSucessAsObservable
    {
        get
        {
            // Take(1) completes the stream after the first success, which lets a caller yield on
            // it as a one-shot wait.
            return (from _ in Observable.FromEvent(delegate (Action e)
            {
                OnValidationSucess += e;
            }, delegate (Action e)
            {
                OnValidationSucess -= e;
            })
                    select _).Take(1);
        }
    }

    private void Start()
    {
        errorText.text = string.Empty;
        inputField.text = string.Empty;
        // A stored validation raises success at once, but it only reaches handlers that subscribed
        // before Start runs.
        if (AlreadyValidated() && this.OnValidationSucess != null)
        {
            this.OnValidationSucess();
        }
        tryValidateButton.onClick.AddListener(delegate
        {
            FetchCode(inputField.text);
        });
    }

    private void FetchCode(string code)
    {
        StartCoroutine(FetchCodeRoutine(code.Trim()));
    }

    private IEnumerator FetchCodeRoutine(string code)
    {
        // The button stays disabled while a request is in flight, so repeated presses cannot start
        // overlapping requests.
        tryValidateButton.interactable = false;
        WWW www = new WWW(DRAMLO_URL + code);
        yield return www;
        tryValidateButton.interactable = true;
        if (string.IsNullOrEmpty(www.error))
        {
            OnFetchSuccess(www.text);
        }
        else
        {
            OnFetchFail(www.error);
        }
    }

    private void OnFetchSuccess(string stringData)
    {
        // The reply is split on '|'. A first field of ok, in any letter case, stores the flag and
        // raises success, and error shows the second field. Any other reply changes nothing.
        string[] array = stringData.Split(new char[]
        {
            '|'
        });
        if (string.Equals(array[0], "ok", StringComparison.OrdinalIgnoreCase))
        {
            // This key matches VALIDATION_PLAYER_PREFS and the key AlreadyValidated reads, so all
            // three must stay the same.
            PlayerPrefs.SetInt("super secure code validation", 1);
            if (this.OnValidationSucess != null)
            {
                this.OnValidationSucess();
            }
        }
        else if (string.Equals(array[0], "error", StringComparison.OrdinalIgnoreCase))
        {
            this.errorText.text = array[1];
        }
    }

    private void OnFetchFail(string error)
    {
        errorText.text = error;
    }

    public bool AlreadyValidated()
    {
        // A missing key defaults to 0, so only a stored 1 counts as validated.
        return PlayerPrefs.GetInt("super secure code validation", 0) == 1;
    }
}
