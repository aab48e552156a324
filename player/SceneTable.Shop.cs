// The shop's scene: ScenePurchasingView, named by the Common pack assetbundlepurchasingview. The store
// screen holds the product slots (wide offer slots, square hard-currency and energy slots), the two
// balance counters and the art of each product the catalogue sells (ProducThumbnailGraphics by product
// id). The rows make the objects; the scene's lists (the slots and the product art) are filled as the
// scene loads, since rows carry single values only.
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
            "PopupRemoveAdsManager.animatedPopupManager = @CommonUserInterface/popupRemoveAds");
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
            "PurchasingView/energy/energy1 = ProductThumbnailManager");
    }

    static void FillShopLists(Scene scene, LoadSceneMode mode)
    {
        if (scene.name != "ScenePurchasingView") return;
        foreach (GameObject root in scene.GetRootGameObjects())
        {
            PurchasingViewManager view = root.GetComponent<PurchasingViewManager>();
            if (view == null) continue;
            Transform at = view.transform;
            view.offerProductThumbnails = Slots(at, "offer0");
            view.regularProductThumbnailsHard = Slots(at, "hardCurrency/hard0", "hardCurrency/hard1", "hardCurrency/hard2");
            view.regularProductThumbnailsEnergy = Slots(at, "energy/energy0", "energy/energy1");
            view.productThumbnailsGraphics = new List<ProducThumbnailGraphics>();
            foreach (string id in ShopProductArt)
            {
                view.productThumbnailsGraphics.Add(new ProducThumbnailGraphics { id = id });
            }
            view.hardCurrencyFilter = new List<GameObject> { at.Find("hardCurrency").gameObject };
            view.energyFilter = new List<GameObject> { at.Find("energy").gameObject };
        }
    }

    static List<ProductThumbnailManager> Slots(Transform view, params string[] names)
    {
        var slots = new List<ProductThumbnailManager>();
        foreach (string name in names) slots.Add(view.Find(name).GetComponent<ProductThumbnailManager>());
        return slots;
    }
}
