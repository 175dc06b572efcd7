/*
 * Builds the sound assets on demand: each method marked ResourceAsset returns a newly made object
 * for the Resources path in its attribute. AudioManagerPrefab fills the legacy AudioManager with
 * single sounds and groups through the Sound and Group helpers. The V2 entries wrap either one
 * clip (Single) or several numbered clips (Clips) in a ScriptableObject with a volume. Every clip
 * is named after its sound, so the variations of one group differ only by their 1-based suffix.
 */
using System.Linq;
using AudioSystem;
using AudioSystemV2;
using UnityEngine;

/// <summary>
/// The sound assets: the legacy AudioManager prefab with every sound and group the code names,
/// the ten V2 assets that GlobalAudioContext binds by id ("Audio/&lt;id&gt;") and GlobalData's
/// clips. The art is missing, so every clip is a blank one of a plausible length.
/// </summary>
public static class AudioAssets
{
    /// <summary>
    /// The manager is a component on a new GameObject, and that GameObject is what the resource
    /// returns. Only "painel loop" is made looping; every other sound plays once.
    /// </summary>
    [ResourceAsset("AudioManager")]
    static Object AudioManagerPrefab()
    {
        var manager = new GameObject("AudioManager").AddComponent<AudioManager>();
        manager.audios = new[]
        {
            Sound(AudioSystemKeys.levelStart, 2.5f),
            Sound(AudioSystemKeys.disableControlPanel, 1.5f),
            Sound(AudioSystemKeys.moveBox, 0.8f),
            Sound(AudioSystemKeys.openDoor, 1.2f),
            Sound("painel loop", 3f, true),
            Sound("painel desligando", 2f),
        };
        // Each group's variations come from its lengths: "coleta moeda/vida" with 0.6 and 0.6
        // gives two 0.6 s sounds, "coleta moeda/vida 1" and "coleta moeda/vida 2".
        manager.audioGroups = new[]
        {
            Group("coleta moeda/vida", 0.6f, 0.6f),
            Group("coleta pista", 1.5f),
            Group("coleta item", 1f),
            Group("abrindo porta", 1.2f, 1.3f),
            Group("abrindo porta hospital", 1.8f),
            Group("empurrar caixa", 0.7f, 0.8f, 0.75f),
        };
        return manager.gameObject;
    }

    /// <summary>
    /// Loop defaults to false, so a sound plays once unless the caller asks otherwise.
    /// </summary>
    static Audio Sound(string name, float length, bool loop = false)
    {
        return new Audio { name = name, clip = AudioClip.Create(name, length), loop = loop };
    }

    static AudioGroup Group(string name, params float[] lengths)
    {
        // Select's index is zero-based, hence i + 1, so the first variation ends in " 1".
        return new AudioGroup { name = name, audios = lengths.Select((length, i) => Sound(name + " " + (i + 1), length)).ToArray() };
    }

    [ResourceAsset("Audio/audio.porta grade metal")]
    static Object GridMetalDoor() { return Clips("porta grade metal", 1f, 1.6f, 1.5f); }

    /// <summary>
    /// The first float is the volume, not a length. Clips("porta madeira", 1f, 1.2f, 1.1f) makes
    /// two clips, "porta madeira 1" of 1.2 s and "porta madeira 2" of 1.1 s, both at volume 1.
    /// </summary>
    [ResourceAsset("Audio/audio.porta madeira")]
    static Object WoodDoor() { return Clips("porta madeira", 1f, 1.2f, 1.1f); }

    [ResourceAsset("Audio/audio.DoorLocked")]
    static Object DoorLocked() { return Single("DoorLocked", 1f, 0.6f); }

    /// <summary>
    /// Single takes the volume before the length: the menu music plays at 0.6 for 90 s, and the
    /// level tracks play at 0.5.
    /// </summary>
    [ResourceAsset("Audio/music.mainMenu")]
    static Object MainMenuMusic() { return Single("mainMenu", 0.6f, 90f); }

    [ResourceAsset("Audio/music.home")]
    static Object HomeMusic() { return Single("home", 0.5f, 120f); }

    [ResourceAsset("Audio/music.industry")]
    static Object IndustryMusic() { return Single("industry", 0.5f, 120f); }

    [ResourceAsset("Audio/music.hospital")]
    static Object HospitalMusic() { return Single("hospital", 0.5f, 120f); }

    [ResourceAsset("Audio/music.road")]
    static Object RoadMusic() { return Single("road", 0.5f, 120f); }

    [ResourceAsset("Audio/music.harcore")]
    static Object HardcoreMusic() { return Single("harcore", 0.5f, 100f); }

    [ResourceAsset("Audio/music.tutorial")]
    static Object TutorialMusic() { return Single("tutorial", 0.5f, 90f); }

    /// <summary>
    /// Puts one clip and its volume in an AudioSingleV2 inside a new AudioV2ScriptableObject, and
    /// returns it as its ScriptableAudioV2 base.
    /// </summary>
    static ScriptableAudioV2 Single(string clipName, float volume, float length)
    {
        var asset = ScriptableObject.CreateInstance<AudioV2ScriptableObject>();
        asset.audio = new AudioSingleV2 { audio = new AudioGroupV2Clip { clip = AudioClip.Create(clipName, length), volume = volume } };
        return asset;
    }

    // A group of variations of one sound, played in shuffled order.
    static ScriptableAudioV2 Clips(string clipName, float volume, params float[] lengths)
    {
        var asset = ScriptableObject.CreateInstance<AudioGroupV2ScriptableObject>();
        asset.audio = new AudioGroupV2
        {
            clips = lengths.Select((length, i) => new AudioGroupV2Clip { clip = AudioClip.Create(clipName + " " + (i + 1), length), volume = volume }).ToArray(),
        };
        return asset;
    }

    /// <summary>
    /// GlobalData holds two plain clips rather than AudioManager entries: the 2.5 s stage start and
    /// the 1.5 s clue found.
    /// </summary>
    [ResourceAsset("GlobalData")]
    static Object GlobalDataAsset()
    {
        var data = ScriptableObject.CreateInstance<GlobalData>();
        data.stageStartAudioClip = AudioClip.Create("stage start", 2.5f);
        data.clueFoundAudioClip = AudioClip.Create("clue found", 1.5f);
        return data;
    }
}
