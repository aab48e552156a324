// The shop's scene: ScenePurchasingView, named by the Common pack assetbundlepurchasingview. The store
// screen holds the product slots (wide offer slots, square hard-currency and energy slots), the two
// balance counters and the art of each product the catalogue sells (ProducThumbnailGraphics by product
// id). The rows make the objects and fill the slot lists; the list of product art (plain entries, not
// objects of the scene) is filled as the scene loads.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class SceneTable
{
    // the products whose art the store screen carries
    static readonly string[] ShopProductArt = { "offer_starter", "diamonds_small", "diamonds_large", "energy_small", "sails_remove_ads" };

    static partial void AddShopRows()
    {
        SceneManager.sceneLoaded -= FillShopLists;
        SceneManager.sceneLoaded += FillShopLists;
        // the table lives on between starts in one process (tests): the rows go in once
        if (Rows.ContainsKey("ScenePurchasingView")) return;
        // The bridge's Steam and Xiaomi managers stand inactive in the scene; the bridge wakes the one
        // of this store (Unity IAP).
        Add("SceneStart",
            "PurchaseManagerBridge/purchasingManagerSteam = PurchaseManagerSteam",
            "PurchaseManagerSteam.go.active = false",
            "PurchaseManagerBridge/purchasingManagerXiaomi = PurchaseManagerXiaomi",
            "PurchaseManagerXiaomi.go.active = false",
            // the offer and remove-ads popups slide and fade themselves (their own AnimatedPopupManager)
            "CommonUserInterface/popupOfferManager = PopupOfferManager CanvasGroup AnimatedPopupManager",
            "PopupOfferManager.animatedPopupManager = @CommonUserInterface/popupOfferManager",
            "CommonUserInterface/popupRemoveAds = PopupRemoveAdsManager CanvasGroup AnimatedPopupManager",
            "PopupRemoveAdsManager.animatedPopupManager = @CommonUserInterface/popupRemoveAds",
            // the lobby's timed offer, full screen, which plays the frames of its content pack (hidden until shown)
            "CommonUserInterface/fullScreenLiveOffer = FullscreenLiveOfferManager",
            "CommonUserInterface.fullScreenLiveOffer = @CommonUserInterface/fullScreenLiveOffer");
        Add("ScenePurchasingView",
            "PurchasingView = PurchasingViewManager CanvasGroup",
            "PurchasingView/teaText = AnimationTextIncrement",
            "PurchasingView/diamondsText = AnimationTextIncrement",
            "PurchasingView/offer0 = ProductThumbnailManager",
            "ProductThumbnailManager.thumbnailType = wide",
            "PurchasingView/hardCurrency = RectTransform",
            "PurchasingView/hardCurrency/hard0 = ProductThumbnailManager",
            "PurchasingView/hardCurrency/hard1 = ProductThumbnailManager",
            "PurchasingView/hardCurrency/hard2 = ProductThumbnailManager",
            "PurchasingView/energy = RectTransform",
            "PurchasingView/energy/energy0 = ProductThumbnailManager",
            "PurchasingView/energy/energy1 = ProductThumbnailManager",
            "PurchasingViewManager.offerProductThumbnails = @PurchasingView/offer0",
            "PurchasingViewManager.regularProductThumbnailsHard = @PurchasingView/hardCurrency/hard0, @PurchasingView/hardCurrency/hard1, @PurchasingView/hardCurrency/hard2",
            "PurchasingViewManager.regularProductThumbnailsEnergy = @PurchasingView/energy/energy0, @PurchasingView/energy/energy1",
            "PurchasingViewManager.hardCurrencyFilter = @PurchasingView/hardCurrency",
            "PurchasingViewManager.energyFilter = @PurchasingView/energy");
    }

    static void FillShopLists(Scene scene, LoadSceneMode mode)
    {
        if (scene.name != "ScenePurchasingView") return;
        foreach (GameObject root in scene.GetRootGameObjects())
        {
            PurchasingViewManager view = root.GetComponent<PurchasingViewManager>();
            if (view == null) continue;
            view.productThumbnailsGraphics = new List<ProducThumbnailGraphics>();
            foreach (string id in ShopProductArt)
            {
                view.productThumbnailsGraphics.Add(new ProducThumbnailGraphics { id = id });
            }
        }
    }
}
