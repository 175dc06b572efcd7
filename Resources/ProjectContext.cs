using ApplicationSetup.Stages;
using AudioSystem;
using AudioSystemV2;
using Entities.Human;
using UnityEngine;
using Zenject;

/// <summary>
/// The project context and its two installers, as Zenject loads them from Resources
/// "ProjectContext" before the first scene, and the BuildInfo that GlobalContext binds.
/// </summary>
public static class ContextAssets
{
    [ResourceAsset("ProjectContext")]
    static Object ProjectContextPrefab()
    {
        var context = new GameObject("ProjectContext").AddComponent<ProjectContext>();
        // The audio ids are bound first: BackgroundMusicSystem, built by GlobalContext, injects them.
        context.ScriptableObjectInstallers = new ScriptableObjectInstaller[]
        {
            Resources.Load<GlobalAudioContext>("GlobalAudioContext"),
            Resources.Load<GlobalContext>("GlobalContext"),
        };
        return context.gameObject;
    }

    [ResourceAsset("GlobalContext")]
    static Object GlobalContextAsset()
    {
        return ScriptableObject.CreateInstance<GlobalContext>()
            .Set("audioSystem", Resources.Load<AudioManager>("AudioManager"))
            .Set("allStages", Resources.Load<AllStages>("AllStages"))
            .Set("iconsPrefab", Resources.Load<GameIcons>("Prefabs/GameIcons"))
            .Set("keyPrefab", Resources.Load<GameObject>("Prefabs/Key"));
    }

    [ResourceAsset("GlobalAudioContext")]
    static Object GlobalAudioContextAsset()
    {
        var context = ScriptableObject.CreateInstance<GlobalAudioContext>();
        // Field name, then the id the installer binds it under (the asset path is "Audio/<id>").
        var fields = new[]
        {
            ("gridMetalDoor", "audio.porta grade metal"), ("woodDoor", "audio.porta madeira"), ("doorLockedClip", "audio.DoorLocked"),
            ("mainMenu", "music.mainMenu"), ("home", "music.home"), ("industry", "music.industry"), ("hospital", "music.hospital"),
            ("road", "music.road"), ("harcore", "music.harcore"), ("tutorial", "music.tutorial"),
        };
        foreach (var (field, id) in fields)
            context.Set(field, Resources.Load<ScriptableAudioV2>("Audio/" + id));
        return context;
    }

    [ResourceAsset("BuildInfo")]
    static Object BuildInfoAsset()
    {
        var info = ScriptableObject.CreateInstance<BuildInfo>();
        info.bundleVersion = "1.0";
        return info;
    }
}
