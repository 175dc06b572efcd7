/*
 * Scriptable asset that holds a clue image and two localization keys. The title and body text are
 * looked up through LocalizationService on each read. In the editor, the key fields offer every
 * key from the default language's phases as dropdown choices.
 */
using System.Linq;
using Renbevan.LocalizationTool;
using Sirenix.OdinInspector;
using UnityEngine;


[CreateAssetMenu]
public class ClueFile : ScriptableObject
{
    [ValueDropdown(nameof(GetKeys))]
    [SerializeField]
    private string titleKey; 

    [ValueDropdown(nameof(GetKeys))]
    [SerializeField]
    private string bodyKey;

    /// <summary>
    /// The text is resolved on every read, so the asset stores only keys and never the text itself.
    /// </summary>
    public string titleText{
        get{
            return LocalizationService.GetString(titleKey);
        }
    }

    public string bodyText{
        get{
            return LocalizationService.GetString(bodyKey);
        }
    }
    
    [InlineEditor(InlineEditorModes.SmallPreview)]
    [AssetList(Path="Project/Textures/Clues")]
    public Sprite image;



    private string[] GetKeys(){
        var keys = LocalizationService.instance.defaultLanguage.phases.Select(p => p.key);

        return keys.ToArray();
    }



}
