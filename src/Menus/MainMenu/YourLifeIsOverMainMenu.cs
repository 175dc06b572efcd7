namespace Menus.MainMenu
{
    /// <summary>
    /// The main-menu side of the in-game YourLifeIsOverMenu: shown when a stage is chosen with no
    /// lives left, it sells lives and coins; once closed, the stage can be chosen again.
    /// </summary>
    public class YourLifeIsOverMainMenu : StoreMenuBase<YourLifeIsOverMainMenu>
    {
    }
}
