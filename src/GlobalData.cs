/*
 * Lazily loads the asset named GlobalData from Resources on first access and caches it, exposing
 * shared audio clips.
 */
using UnityEngine;

[CreateAssetMenu()]
public class GlobalData : ScriptableObject
{
    private static GlobalData m_Instance;

    public static GlobalData instance
    {
        get { return m_Instance ?? (m_Instance = Resources.Load<GlobalData>("GlobalData")); }
    }

    [Header("Audios")]
    public AudioClip stageStartAudioClip;
    public AudioClip clueFoundAudioClip;
}
