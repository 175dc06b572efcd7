/*
 * String constants used as keys to look up sound events such as moving a box or opening a door.
 */
namespace AudioSystem
{
    public static class AudioSystemKeys
    {
        public const string disableControlPanel = "desligar painel industria";
        public const string moveBox = "move box";
        public const string openDoor = "open door";
        public const string levelStart = "level start";
    }
}
