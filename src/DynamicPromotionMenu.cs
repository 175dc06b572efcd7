/*
 * Fills the full promotion view from the promotion service's current data: the inside banner
 * image, the title and body texts, and the store price, which is always shown here. The buy button
 * purchases the product ID from the data captured in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DynamicPromotion.Cache;
using DynamicPromotion.Service;
using DynamicPromotion.Parse;
using Zenject;
using SdkIntegration.Store;

public class DynamicPromotionMenu : SimpleMenu<DynamicPromotionMenu>
{
    public Image backgroundImage;

    public TextMeshProUGUI titleText;
    public TextMeshProUGUI bodyText;
    public TextMeshProUGUI bodySubText;
    public TextMeshProUGUI priceText;

    [Space]
    public Button buyButton;

    [Inject] IStore store;
    [Inject] IPromotionService promotionService;
    [Inject] IFileCachero fileCachero;
    
    IPromoData promoData;

    void Start()
    {
        promoData = promotionService.promotionData;
        backgroundImage.sprite = fileCachero.LoadTextureFromMemoryAsSprite(promoData.insideBannerImage);

        titleText.text = promoData.titleText;
        bodyText.text = promoData.bodyText;
        bodySubText.text = promoData.bodySubText;
        priceText.text = store.GetItemPrice(promoData.productID).ToString();

        buyButton.onClick.AddListener(Buy);
    }


    void Buy()
    {
        // Uses the promoData read in Start, not a fresh read from the service.
        store.BuyItem(promoData.productID);
    }
}
