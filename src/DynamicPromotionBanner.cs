/*
 * Shows a promotion banner only when the promotion service has initialized, a promotion exists and
 * the store reports it is ready to show promotions. Start handles three timings: everything
 * already ready, waiting on the store's readiness flag, or waiting for the service's OnInitialized
 * event, which then runs the same checks. UpdateUI copies the service's current promotion data
 * into the banner's texts, background sprite and optional price before the banner is activated.
 * Clicking the banner opens whichever menu the remote setting names.
 */
using System;
using System.Linq;
using DynamicPromotion.Cache;
using DynamicPromotion.Service;
using DynamicPromotion.Parse;
using Newtonsoft.Json;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;
using SdkIntegration.Store;

/// <summary>
/// The serialized text, image and button references must be assigned in the scene; injected
/// services supply data, price and remote settings.
/// </summary>
public class DynamicPromotionBanner : MonoBehaviour
{
    [Space]
    public GameObject promotionBannerGO;
    public Button openPromotionButton;

    [Space]
    public TextMeshProUGUI titleText;
    public TextMeshProUGUI priceText;
    public TextMeshProUGUI bodyText;
    public TextMeshProUGUI bodySubText;

    [Space]
    public Image backgroundImage;

    [Inject] IStore store;
    [Inject] IPromotionService promotionService;
    [Inject] IFileCachero fileCachero;
    [Inject] IRemoteSettings remoteSettings;
    
    IPromoData promoData;
    
    void Start()
    {
        // Hidden first so the banner stays invisible until every condition below holds.
        promotionBannerGO.SetActive(false);

        if (promotionService.hasInitialized)
        {
            if (promotionService.hasPromotion)
            {
                if (store.isReadyToShowPromotion)
                {
                    UpdateUI();
                    // Inside this branch hasPromotion is already true, so this activates the
                    // banner.
                    promotionBannerGO.SetActive(promotionService.hasPromotion);
                }
                else
                {
                    // ObserveEveryValueChanged polls the flag each frame; First completes on the
                    // first true value, and Do fills the UI before Subscribe shows the banner.
                    // AddTo(this) disposes the wait if the component is destroyed first.
                    store.ObserveEveryValueChanged(s => s.isReadyToShowPromotion).First(isReady => isReady)
                        .Do(_ => UpdateUI()).Subscribe(_ => promotionBannerGO.SetActive(true)).AddTo(this);
                }
            }
        }
        else
        {
            promotionBannerGO.SetActive(false);
            // Until the event fires, the banner stays hidden.
            promotionService.OnInitialized += PromotionService_OnInitialized;
        }

        openPromotionButton.onClick.AddListener(CallOpenMenu);
    }


    void CallOpenMenu()
    {
        // Unknown values, including any new menu name, fall back to the promotion menu itself.
        switch (remoteSettings.promotionMenuToOpen)
        {
            // Matches are exact, case-sensitive strings; "Store" would fall through to the
            // default.
            case "store":
                StoreMenu.Show();
                break;
            case "life production":
                LifeProductionMenu.Show();
                break;
            case "facebook connect":
                Menus.MainMenu.FacebookConnectMenu.Show();
                break;
            case "settings":
                Menus.MainMenu.SettingsMenu.Show();
                break;
            default:
                DynamicPromotionMenu.Show();
                break;
        }
    }


    void PromotionService_OnInitialized()
    {
        if (promotionService.hasPromotion)
        {
            if (store.isReadyToShowPromotion)
            {
                UpdateUI();
                promotionBannerGO.SetActive(true);
            }
            else
            {
                store.ObserveEveryValueChanged(s => s.isReadyToShowPromotion).First(isReady => isReady)
                    .Do(_ => UpdateUI()).Subscribe(_ => promotionBannerGO.SetActive(true)).AddTo(this);
            }
        }
    }


    /// <summary>
    /// Any exception is logged rather than thrown, so fields assigned before the failure keep their
    /// new values and later ones keep their old values.
    /// </summary>
    void UpdateUI()
    {
        try
        {
            promoData = promotionService.promotionData;
            titleText.text = promoData.titleText;
            bodyText.text = promoData.bodyText;
            bodySubText.text = promoData.bodySubText;
            // The banner uses the outside image; the full promotion menu uses the inside one.
            backgroundImage.sprite = fileCachero.LoadTextureFromMemoryAsSprite(promoData.outsideBannerImage);

            if (remoteSettings.promotionShowItemPrice)
            {
                priceText.text = store.GetItemPrice(promoData.productID).ToString();
            }
            else
            {
                // Cleared so no price is shown when the remote setting turns prices off.
                priceText.text = string.Empty;
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }
}
