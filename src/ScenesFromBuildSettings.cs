using System.Collections.Generic;
using System.IO;
using System.Linq;
using Extensions;
using Renbevan.LocalizationTool;
using Sirenix.OdinInspector;
using UnityEngine;

public class ScenesFromBuildSettings : ScriptableObject
{
    public const string SAVE_PATH = "ScenesFromBuildSettings";

    /// <summary>
    /// Scenes name with no extension included in the build settings. Rendered only for inspection purposes.
    /// </summary>
    [DrawWithUnity]
    public string[] cachedScenesNames;

    static ScenesFromBuildSettings m_instance;

    [Button] void DoManualCache()
    {
        #if UNITY_EDITOR
        var editorCachedData = UnityEditor.AssetDatabase.LoadAssetAtPath<ScenesFromBuildSettings>(LocalizationSettings.ASSETS_PATH + SAVE_PATH + ".asset");
        editorCachedData.cachedScenesNames = ExplicitlyGetSceneNamesFromEditor();

        UnityEditor.EditorUtility.SetDirty(editorCachedData);
        UnityEditor.AssetDatabase.SaveAssets();

        Debug.Log($"Cached '{ExplicitlyGetSceneNamesFromEditor().Length}' textures from build settings", this);
        #endif
    }

    static ScenesFromBuildSettings instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = Resources.Load<ScenesFromBuildSettings>(SAVE_PATH);
            }

            return m_instance;
        }
    }

    public static string[] scenes => ExplicitlyGetSceneNamesFromCache();

    static int FindIndex(IEnumerable<string> source, string expected)
    {
        return source.FindIndex(s => s == expected);
    }

    /// <summary>
    /// Returns the scene index from the cached scene names loaded from the save path.
    /// </summary>
    public static int GetSceneIndexByName(string sceneName)
    {
        return FindIndex(scenes, sceneName);
    }

    public static int GetSceneIndexByNameExplicitlyFromEditor(string sceneName)
    {
        return FindIndex(ExplicitlyGetSceneNamesFromEditor(), sceneName);
    }

    public static int GetSceneIndexByNameExplicitlyFromCache(string sceneName)
    {
        return FindIndex(ExplicitlyGetSceneNamesFromCache(), sceneName);
    }

    public static string[] ExplicitlyGetSceneNamesFromEditor()
    {
        #if UNITY_EDITOR
        return UnityEditor.EditorBuildSettings.scenes
            .Select(scene => new FileInfo(scene.path).FileNameWithoutExtension())
            .ToArray();
        #else
        return new string[0];
        #endif
    }

    public static string[] ExplicitlyGetSceneNamesFromCache()
    {
        return instance.cachedScenesNames;
    }
}
