/*
 * Audio installer that exposes the serialized door sound effects and music tracks as IAudioClipV2,
 * each under a fixed string id. Consumers can then inject a specific clip by that id.
 */
using AudioSystemV2;
using Firebase.RemoteConfig;
using Services;
using SdkIntegration.Ads;
using SdkIntegration.Analytics;
using SdkIntegration.CloudSave;
using SdkIntegration.Store;
using Sirenix.OdinInspector;
using UnityEngine;
using Zenject;

[CreateAssetMenu(fileName = "GlobalAudioContext", menuName = "Installers/GlobalAudioContext")]
public class GlobalAudioContext : ScriptableObjectInstaller<GlobalAudioContext>
{
    [Title("Sound Effects")]
    [SerializeField]
    private ScriptableAudioV2 gridMetalDoor;

    [SerializeField]
    private ScriptableAudioV2 woodDoor;

    [SerializeField]
    private ScriptableAudioV2 doorLockedClip;

    [Title("Music")]
    [SerializeField]
    private ScriptableAudioV2 mainMenu;

    [Space]
    [SerializeField]
    private ScriptableAudioV2 home;

    [SerializeField]
    private ScriptableAudioV2 industry;

    [SerializeField]
    private ScriptableAudioV2 hospital;

    [SerializeField]
    private ScriptableAudioV2 road;


    [Space]
    [SerializeField]
    private ScriptableAudioV2 harcore;

    [SerializeField]
    private ScriptableAudioV2 tutorial;

    public override void InstallBindings()
    {
        // Ids are matched exactly at injection, so renaming one here breaks any injection that
        // still uses the old string.
        Bind(woodDoor, "audio.porta madeira");
        Bind(doorLockedClip, "audio.DoorLocked");
        Bind(gridMetalDoor, "audio.porta grade metal");

        Bind(mainMenu, "music.mainMenu");
        Bind(home, "music.home");
        Bind(industry, "music.industry");
        Bind(hospital, "music.hospital");
        Bind(road, "music.road");
        Bind(harcore, "music.harcore");
        Bind(tutorial, "music.tutorial");
    }


    /// <summary>
    /// The id serves both as the binding id and as the AsSingle identifier. This keeps each clip a
    /// separate single even though all of them share the IAudioClipV2 contract.
    /// </summary>
    private void Bind(IAudioClipV2 clip, string id){
        Container.Bind<IAudioClipV2>().WithId(id).FromInstance(clip).AsSingle(id);
    }
}
