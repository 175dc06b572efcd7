/// <summary>
/// Unity physics layer indices for layer masks and comparisons; Ignore_Raycast matches Unity's
/// built-in layer 2.
/// </summary>
public static class Layers
{
    public const int groundSound = 15;
    public const int cameraWall = 13;
    public const int wall = 12;
    public const int tile = 9;
    public const int zombie = 11;
    public const int player = 8;
    public const int human = 14;
    public const int interactable = 10;
    public const int Ignore_Raycast = 2;
}
