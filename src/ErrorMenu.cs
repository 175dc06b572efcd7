using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows an error message until the player presses ok or back.
/// </summary>
public class ErrorMenu : Menu<ErrorMenu>
{
    [SerializeField] TextMeshProUGUI messageText;
    [SerializeField] Button okButton;

    void Start()
    {
        okButton.onClick.AddListener(Close);
    }

    public static void Show(string message)
    {
        Open();
        instance.messageText.text = message;
    }
}
