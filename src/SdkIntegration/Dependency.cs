/*
 * Lazily loads the inventory saved under "inventory" on first request and hands that same instance
 * to every later caller in the process. CreateTestInventory builds a separate inventory with
 * tutorials done, the pistol owned, autosave off, and 9999 bullets, money and life.
 */
namespace SdkIntegration
{
    public static class Dependency
    {
        static Inventory inventory;
        
        public static Inventory GetInventory()
        {
            // If Load returns null the field stays null, so the next call tries loading again.
            return inventory ?? (inventory = Inventory.Load("inventory"));
        }

        static Inventory CreateTestInventory()
        {
            return new Inventory("bla", true)
            {
                tutorialMenuNavigation = true,
                tutorialGameMechanics = true,
                gotPistol = true,
                autoSave = false,
                bullets = 9999,
                money = 9999,
                life = 9999
            };
        }
    }
}
