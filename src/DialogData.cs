/*
 * Asset that holds localized dialog lines and converts them, implicitly or through Stringfy, into
 * an array of their current string values.
 */
using System.Linq;
using Renbevan.LocalizationTool;
using UnityEngine;

[CreateAssetMenu(menuName = "Until Dead/Dialog Data")]
public class DialogData : ScriptableObject
{
    public LocalizedString[] dialogs;

    public static implicit operator string[](DialogData dialogData)
    {
        return dialogData.dialogs.Select(d => d.value).ToArray();
    }

    public string[] Stringfy()
    {
        return dialogs.Select(d => d.value).ToArray();
    }
}
