/// <summary>
/// The tutorial's inventory: it lives in memory only, is never auto-saved and has infinite lives,
/// so practising costs nothing.
/// </summary>
public class TutorialInventory : Inventory
{
    public TutorialInventory() : base("tutorial inventory", false)
    {
        hasInfiniteLives = true;
    }
}
