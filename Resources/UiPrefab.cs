using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the UI objects of the prefabs written in this folder: each helper adds a child
/// GameObject with a RectTransform under parent (a root object when parent is null) and the
/// component it is named for.
/// </summary>
public static class UiPrefab
{
    public static GameObject Child(Component parent, string name)
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null)
        {
            go.transform.SetParent(parent.transform, false);
        }
        return go;
    }

    /// <summary>
    /// A root object with a Canvas and component T, laid out like a Screen Space - Overlay canvas:
    /// centred on the screen and as big as it, so its children's positions are screen points.
    /// </summary>
    public static T Canvas<T>(string name) where T : Component
    {
        var canvas = Add<Canvas>(null, name);
        var rect = (RectTransform)canvas.transform;
        rect.sizeDelta = new Vector2(Screen.width, Screen.height);
        rect.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        return canvas.gameObject.AddComponent<T>();
    }

    public static T Add<T>(Component parent, string name) where T : Component
    {
        return Child(parent, name).AddComponent<T>();
    }

    public static Image Image(Component parent, string name)
    {
        return Add<Image>(parent, name);
    }

    public static CanvasGroup CanvasGroup(Component parent, string name)
    {
        return Add<CanvasGroup>(parent, name);
    }

    public static Text Text(Component parent, string name, string text = "")
    {
        var label = Add<Text>(parent, name);
        label.text = text;
        return label;
    }

    public static TextMeshProUGUI Tmp(Component parent, string name, string text = "")
    {
        var label = Add<TextMeshProUGUI>(parent, name);
        label.text = text;
        return label;
    }

    /// <summary>A button (with its Image) and a Text label child named "Text".</summary>
    public static Button Button(Component parent, string name, string label = "")
    {
        var button = Image(parent, name).gameObject.AddComponent<Button>();
        Text(button, "Text", label);
        return button;
    }

    /// <summary>A button (with its Image) and a TextMeshProUGUI label child named "Text".</summary>
    public static Button TmpButton(Component parent, string name, string label = "")
    {
        var button = Image(parent, name).gameObject.AddComponent<Button>();
        Tmp(button, "Text", label);
        return button;
    }
}
