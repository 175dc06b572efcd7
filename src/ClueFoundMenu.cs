using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the clue just picked up in the level: its picture, title and text in the current
/// language.
/// </summary>
public class ClueFoundMenu : Menu<ClueFoundMenu>
{
    [SerializeField] Image image;
    [SerializeField] TextMeshProUGUI titleText;
    [SerializeField] TextMeshProUGUI bodyText;
    [SerializeField] Button closeButton;

    public ClueFile clueFile { get; private set; }

    void Start()
    {
        closeButton.onClick.AddListener(Close);
    }

    public static void Show(ClueFile clueFile)
    {
        Open();
        instance.clueFile = clueFile;
        instance.image.sprite = clueFile.image;
        instance.titleText.text = clueFile.titleText;
        instance.bodyText.text = clueFile.bodyText;
    }
}
