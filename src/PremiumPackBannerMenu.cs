/*
 * One button hides this banner and then opens the store menu.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Sirenix.OdinInspector;

public class PremiumPackBannerMenu : SimpleMenu<PremiumPackBannerMenu>
{
    public Button button;

    void Start()
    {
        button.onClick.AddListener(() =>
        {
            Hide();
            StoreMenu.Show();
        });
    }
}
