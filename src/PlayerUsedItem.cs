/// <summary>
/// Items the player can use: a pistol or a brick.
/// </summary>
public enum PlayerUsedItem
{
    Pistol, 
    Brick 
}
