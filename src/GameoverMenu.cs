using SdkIntegration.Ads;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

/// <summary>
/// Shown when the player dies with lives left: undo the fatal turn by watching an ad, restart the
/// stage or quit to the main menu.
/// </summary>
public class GameoverMenu : SimpleMenu<GameoverMenu>
{
    [SerializeField] Button rewindTurnButton;
    [SerializeField] Button restartButton;
    [SerializeField] Button quitButton;

    [Inject] IAdsManager adsManager;
    [Inject] IGameManager gameManager;

    void Start()
    {
        // The ads manager hides this menu and undoes the turn once the ad has been watched.
        rewindTurnButton.onClick.AddListener(() => adsManager.RequestRewindTurn(gameManager));
        restartButton.onClick.AddListener(gameManager.Restart);
        quitButton.onClick.AddListener(gameManager.QuitToMainMenu);
    }

    /// <summary>
    /// Back does nothing, so the player has to pick an action.
    /// </summary>
    public override void OnBackPressed()
    {
    }
}
