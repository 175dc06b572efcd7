/// <summary>
/// Out-of-moves menu whose behavior comes wholly from its SimpleMenu base.
/// </summary>
public class HardcoreOutOfMovesMenu : SimpleMenu<HardcoreOutOfMovesMenu>
{
    
}
