/// <summary>
/// Identifier strings for dependency-injection bindings: music tracks per level area and for the
/// main menu, door sound effects, a key prefab and a key button image; music IDs share a "music."
/// prefix and sound IDs an "audio." prefix.
/// </summary>
public static class InjectionIDs
{
    public const string music_harcore = "music.harcore";
    public const string music_tutorial = "music.tutorial";
    public const string music_road = "music.road";
    public const string music_hospital = "music.hospital";
    public const string music_industry = "music.industry";
    public const string music_home = "music.home";
    public const string music_mainMenu = "music.mainMenu";
    
    public const string audio_woodDoor = "audio.porta madeira";
    public const string audio_metalGridDoor = "audio.porta grade metal";
    public const string audio_lockedDoor = "audio.DoorLocked";

    public const string keyPrefab = "keyPrefab";

    public const string ui_KeyImage = "ui.keyButton";
}
