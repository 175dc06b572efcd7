using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Menus.InGame
{
    /// <summary>
    /// The store opened by a restart with no lives left; restart becomes possible once lives are
    /// bought.
    /// </summary>
    public class InGameStoreMenu : StoreMenuBase<InGameStoreMenu>
    {
        [SerializeField] Button restartButton;

        [Inject] IGameManager gameManager;

        protected override void Start()
        {
            base.Start();
            restartButton.onClick.AddListener(gameManager.Restart);
        }

        protected override void UpdateButtons()
        {
            base.UpdateButtons();
            restartButton.interactable = inventory.life > 0;
        }
    }
}
