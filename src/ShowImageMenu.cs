using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one picture, such as the news of a new version, until the player closes it.
/// </summary>
public class ShowImageMenu : Menu<ShowImageMenu>
{
    [SerializeField] Image image;
    [SerializeField] Button closeButton;

    void Start()
    {
        closeButton.onClick.AddListener(Close);
    }

    public static void Show(Sprite sprite)
    {
        Open();
        instance.image.sprite = sprite;
    }
}
