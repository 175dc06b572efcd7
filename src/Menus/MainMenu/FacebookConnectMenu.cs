/*
 * Offers a login button that shows a localized error when the network is unreachable and otherwise
 * starts the login. The menu closes whenever the login-changed signal fires, whatever value it
 * carries, and the subscription ends with the menu.
 */
using System;
using Renbevan.LocalizationTool;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using UniRx;

namespace Menus.MainMenu
{
    public class FacebookConnectMenu : SimpleMenu<FacebookConnectMenu>
    {
        [SerializeField] Button connectButton;

        [Inject] FacebookLogin facebookLogin;
        [Inject] FacebookLoginChangedSignal loginChangedSignal;

        void Start()
        {
            connectButton.onClick.AddListener(TryConnect);

            loginChangedSignal.AsObservable.Subscribe(_ => Close()).AddTo(this);
        }


        void TryConnect()
        {
            // Checked before every attempt, so no login starts while offline.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                var errorMsg = LocalizationService.GetString("Misc/no network");
                ErrorMenu.Show(errorMsg);
            }
            else
            {
                facebookLogin.DoLogin();
            }
        }
    }
}
