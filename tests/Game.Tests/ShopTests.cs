// The shop: the store screen from the Common pack, purchases through the billing stand-in
// and the server stand-in's receipt check, pending receipts, passes and offers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using com.shephertz.app42.paas.sdk.csharp;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ShopTests
{
    /// <summary>A first start: onboarding, then the lobby with its packs (the store screen among them).</summary>
    static void StartToLobby(GameRun run)
    {
        run.Play("wait 300", "tap SceneOnboardingManager.OnGenreClick 1", "tap SceneOnboardingManager.OnStep3Continue", "wait 30",
            "tap GenericPopupManager.buttonPositive");
        for (int i = 0; i < 90 && AssetsManager.Instance2.purchasingViewManager == null; i++) EngineHost.Steps(10);
    }

    static string PopupBody() => LobbyTests.ShownPopup()?.textBody.text ?? "";

    static JSONObject ServerData(GameRun run) =>
        (JSONObject)JSON.Parse(File.ReadAllText(Path.Combine(run.DataDir, "server", App42API.GetLoggedInUser() + ".json")));

    static string Dump(GameRun run) => string.Join("\n", run.Log.Where(l => !l.Contains("signInOrRegister")));

    [Fact]
    public void ShopOpensWithTheCatalogueProductsAndPrices()
    {
        using var run = new GameRun();
        StartToLobby(run);
        LobbyTests.Do("tap SceneLobbyManager2.OnCurrencyClick", "wait 60");
        PurchasingViewManager view = AssetsManager.Instance2.purchasingViewManager;
        Assert.True(view.gameObject.activeInHierarchy, Dump(run));
        Assert.Equal(UiScreenId.screenPurchasing, ScreenStack.PeekScreen());
        // ranked by the catalogue; the special offer the server gave the player hides the packs not
        // marked to stay beside it (diamonds_small)
        ProductThumbnailManager offer = view.offerProductThumbnails[0], hard = view.regularProductThumbnailsHard[0],
            energy = view.regularProductThumbnailsEnergy[0];
        Assert.Equal(new[] { offer, hard, energy }, view.offerProductThumbnails.Concat(view.regularProductThumbnailsHard)
            .Concat(view.regularProductThumbnailsEnergy).Where(t => t.gameObject.activeSelf));
        Assert.Equal("USD 2.99", offer.pricingText.text);
        Assert.Equal(("50", "10", " -50%"), (offer.hardCurrencyAmountText.text, offer.energyAmountText.text, offer.salesText.text));
        Assert.Equal(PurchaseManagerBridge.Instance.GetPurchaseManager().GetProductData("offer_starter").GetEmptyText(), offer.productTitleText.text);
        Assert.Equal(("USD 4.99", "100"), (hard.pricingText.text, hard.hardCurrencyAmountText.text));
        Assert.Equal(("USD 1.99", "10"), (energy.pricingText.text, energy.energyAmountText.text));
    }

    [Fact]
    public void PurchaseIsDeclinedUnpaidAndGrantedOnceWhenPaid()
    {
        using var run = new GameRun();
        using var events = new SyncTests.Events(PurchaseManagerBridge.onBackendValidateTransactionSuccess, PurchaseManagerBridge.onBackendValidateTransactionFailed);
        StartToLobby(run);
        LobbyTests.Do("tap SceneLobbyManager2.OnCurrencyClick", "wait 60");
        int hard = ServerData(run)["h"].AsInt;

        LobbyTests.Do("tap PurchasingViewManager.PurchaseProduct diamonds_large", "wait 45");
        Assert.Contains("pmtdeclined", PopupBody());
        Assert.Equal(0, ServerData(run)["receipts"].Count);
        Assert.Empty(events.Seen);

        StoreTestHook.AnswerPaid = true;
        LobbyTests.Do("tap PurchasingViewManager.PurchaseProduct diamonds_large", "wait 120");
        Assert.Contains("pmtsuccess", PopupBody());
        JSONObject data = ServerData(run);
        Assert.Equal(hard + 100, data["h"].AsInt);
        Assert.Equal(hard + 100, Account.Instance2.BestScore.Value());
        Assert.Equal(new[] { "OnBackendValidateTransactionSuccess" }, events.Seen);

        // the same receipt again: refused, nothing more granted
        string receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + (string)data["receipts"][0]["tid"] + "\",\"ProductId\":\"diamonds_large\",\"Payload\":\"\"}";
        BackendOperationsManager.Instance2.RequestProcessTransaction(receipt, "diamonds_large", "OnBackendValidateTransactionSuccess",
            "OnBackendValidateTransactionFailed", "OnBackendValidateTransactionException");
        EngineHost.Steps(5);
        Assert.Equal(hard + 100, ServerData(run)["h"].AsInt);
        Assert.Equal(new[] { "OnBackendValidateTransactionSuccess", "OnBackendValidateTransactionFailed" }, events.Seen);
    }

    [Fact]
    public void APendingReceiptIsCheckedWhenTheShopOpens()
    {
        using var run = new GameRun();
        StartToLobby(run);
        LobbyTests.Do("tap SceneLobbyManager2.OnCurrencyClick", "wait 60");
        PurchasingViewManager view = AssetsManager.Instance2.purchasingViewManager;

        // a paid purchase the player leaves the store on before its receipt went to the server
        int energy = ServerData(run)["e"].AsInt;
        StoreTestHook.AnswerPaid = true;
        LobbyTests.Do("tap PurchasingViewManager.PurchaseProduct energy_small");
        for (int i = 0; i < 60 && run.IndexOf("purchase of energy_small pending") < 0; i++) EngineHost.Step();
        LobbyTests.Do("tap PurchasingViewManager.OnPurchasingViewLeave", "wait 60");
        Assert.False(view.gameObject.activeSelf);
        Assert.Equal(PurchaseValidationState.ValidatePending, PurchaseManagerBridge.Instance.GetPurchaseManager().GetState());
        Assert.Equal(energy, ServerData(run)["e"].AsInt);

        // the store opens again: its check of pending receipts sends it and the energy is granted
        LobbyTests.Do("tap SceneLobbyManager2.OnCurrencyClick", "wait 120");
        Assert.Contains("pmtsuccess", PopupBody());
        Assert.Equal(energy + 10, ServerData(run)["e"].AsInt);
        Assert.Equal(PurchaseValidationState.ValidateSuccess, PurchaseManagerBridge.Instance.GetPurchaseManager().GetState());
    }

    [Fact]
    public void PassesAndTimedOffersLoadCountDownAndTheOfferPopupsRouteTheAnswer()
    {
        using var run = new GameRun();
        using var events = new SyncTests.Events(PopupOfferManager.onPopupOfferManagerContinueToPurchasingScreen, PopupOfferManager.onPopupOfferManagerDismissed,
            PopupRemoveAdsManager.onPopupRemoveAdsManagerContinueToPurchasingScreen, PopupRemoveAdsManager.onPopupRemoveAdsManagerDismissed);
        StartToLobby(run);

        // the pass table (no pass yet) and the timed offers, as the server handed them out
        Assert.Null(EntryRegistry.FindEntryById(PassProductType.premiumGamePass));
        OfferRecord offer = EntryRegistry2.SelectAvailableEntry("lobby", false);
        Assert.Equal("lo_gamepass", offer.LiveOfferId);
        float left = offer.EndsIn.GetRemainingSeconds();
        Assert.InRange(left, 259000f, 259200f);
        Thread.Sleep(1100);
        Assert.True(offer.EndsIn.GetRemainingSeconds() < left);

        // the pass bought in the store runs for its 30 days and ends the offer for it
        StoreTestHook.AnswerPaid = true;
        LobbyTests.Do("tap SceneLobbyManager2.OnCurrencyClick", "wait 60", "tap PurchasingViewManager.PurchaseProduct gamepass0", "wait 120");
        PassProductInfo pass = EntryRegistry.FindEntryById(PassProductType.premiumGamePass);
        Assert.InRange(pass.GetActiveTimerSeconds(), 30 * 86400 - 60, 30 * 86400);
        Assert.Null(EntryRegistry2.SelectAvailableEntry("lobby", false));
        StoreTestHook.AnswerPaid = false;
        LobbyTests.Do("tap PurchasingViewManager.OnPurchasingViewLeave", "wait 60");

        // the special offer the player was given, offered when the player declines a top-up
        LobbyTests.Do("tap SceneLobbyManager2.OnPopupNotEnoughEnergyOrHardCurrencyDecline");
        PopupOfferManager popup = CommonUserInterface.Instance.popupOfferManager;
        Assert.True(popup.gameObject.activeSelf);
        Assert.EndsWith(" - USD 2.99!", popup.pricingText.text);
        Assert.Equal(("+50", "+10"), (popup.diamondsText.text, popup.teaText.text));
        LobbyTests.Do("tap PopupOfferManager.OnGetOfferClick", "wait 60");
        Assert.True(AssetsManager.Instance2.purchasingViewManager.gameObject.activeSelf);
        LobbyTests.Do("tap PurchasingViewManager.OnPurchasingViewLeave", "wait 60");

        // the remove-ads offer: closed, then taken to the store, where the unpaid purchase is declined
        LobbyTests.Do("tap CommonUserInterface.ShowPopupRemoveAds");
        Assert.EndsWith(" USD 3.99", CommonUserInterface.Instance.popupRemoveAds.titleText.text);
        LobbyTests.Do("tap PopupRemoveAdsManager.OnCloseClick", "wait 30", "tap CommonUserInterface.ShowPopupRemoveAds", "tap PopupRemoveAdsManager.OnRemoveAdsClick", "wait 120");
        Assert.Contains("pmtdeclined", PopupBody());
        Assert.Equal(new[] { "OnPopupOfferManagerContinueToPurchasingScreen", "OnPopupRemoveAdsManagerDismissed",
            "OnPopupRemoveAdsManagerContinueToPurchasingScreen" }, events.Seen);
    }

    [Fact]
    public void TheLobbysTimedOfferShowsItsFramesAtItsTurnAndCloses()
    {
        using var run = new GameRun();
        // a new player's lobby shows one notice a start first: the daily reward (collected), then the tutorial, then the sign-in advice
        LobbyTests.PlayOnboarded("tap DailyReturnRewardsManager.OnCollectClick", "wait 100", "quit");
        for (int start = 0; start < 2; start++)
        {
            SyncTests.NewProcess();
            run.Restart("wait 600");
        }
        SyncTests.NewProcess();
        int fourth = run.Log.Count;
        run.Restart("wait 600", "show CommonUserInterface.fullScreenLiveOffer", "show ImageFrameAnimation.framesSD",
            "tap FullscreenLiveOfferManager.OnCloseClick", "wait 5", "show CommonUserInterface.fullScreenLiveOffer");
        List<string> seen = run.Log.Skip(fourth).ToList();
        Assert.Equal(new[] { "show CommonUserInterface.fullScreenLiveOffer: shown", "show ImageFrameAnimation.framesSD[0]: offer0 (UnityEngine.Sprite)",
            "show CommonUserInterface.fullScreenLiveOffer: hidden" }, seen.Where(l => l.StartsWith("show")).Select(l => l.Split(" | ")[0]));
        Assert.DoesNotContain(seen, l => l.StartsWith("Exception"));
        // the offer is for the premium pass: its product is the pass's sku ("gpsku" + pass type)
        Assert.Equal(PassProductType.premiumGamePass, CommonUserInterface.Instance.fullScreenLiveOffer.GetPassType());
    }

    static JSONObject Json(string text) => (JSONObject)JSON.Parse(text.Replace('\'', '"'));

    [Fact]
    public void OfferSelectionTakesTheFirstByPriorityOnThePlacementWhoseConditionsHold()
    {
        const string common = "'minDaysFromInstall':0,'minCompletedChapters':0,'minTimeBetweenOffers':0,'requirePayer':0," +
            "'requireFreeloader':0,'hideIfAnySkuPurchased':'','endsInSeconds':60,'startsInSeconds':0";
        EntryRegistry2.LoadEntries((JSONArray)JSON.Parse(("[" +
            "{'liveOfferId':'rule_late','placement':'lobby','priority':5,'showIfAnySkuPurchased':'','showIfAllEventsHit':''," + common + "}," +
            "{'liveOfferId':'rule_owner','placement':'lobby','priority':1,'showIfAnySkuPurchased':'rule_never_sold','showIfAllEventsHit':''," + common + "}," +
            "{'liveOfferId':'rule_story','placement':'story','priority':0,'showIfAnySkuPurchased':'','showIfAllEventsHit':''," + common + "}," +
            "{'liveOfferId':'rule_events','placement':'lobby','priority':2,'showIfAnySkuPurchased':'','showIfAllEventsHit':'rule_ev1,rule_ev2'," + common + "}]")
            .Replace('\'', '"')));
        using var run = new GameRun(); // a new player's account, not started
        List<string> events = Account.Instance2.WarningLog;
        try
        {
            Assert.Equal("rule_late", EntryRegistry2.SelectAvailableEntry("lobby", false).LiveOfferId);
            events.Add("rule_ev1");
            Assert.Equal("rule_late", EntryRegistry2.SelectAvailableEntry("lobby", false).LiveOfferId);
            events.Add("rule_ev2");
            Assert.Equal("rule_events", EntryRegistry2.SelectAvailableEntry("lobby", false).LiveOfferId);
            Assert.Null(EntryRegistry2.PeekByName("story"));
            Assert.Equal("rule_story", EntryRegistry2.SelectAvailableEntry("story", false).LiveOfferId);
            Assert.Null(EntryRegistry2.SelectAvailableEntry("wheel", false));
            Assert.Null(EntryRegistry2.PeekByName("wheel"));
        }
        finally
        {
            events.Remove("rule_ev1");
            events.Remove("rule_ev2");
            EntryRegistry2.LoadEntries(new JSONArray());
        }
    }

    [Fact]
    public void RankingTakesTheLowestRankFirstTheLaterOfEqualRanksFirstAndKeepsTheTableOnAnEmptyImport()
    {
        EntryRanking.Instance.ImportEntriesEta((JSONArray)JSON.Parse("[{'pid':'a','i':3},{'pid':'b','i':1},{'pid':'c','i':1},{'pid':'d','i':0}]".Replace('\'', '"')));
        EntryRanking.Instance.ImportEntriesEta(new JSONArray());
        Assert.Equal(new[] { "d", "c", "b", "a" }, EntryRanking.Instance.GetRankedEntriesAlpha().Select(p => p.ProductId));
        Assert.Equal(new[] { "a", "b", "c", "d" }, EntryRanking.Instance.GetEntriesAlpha().Select(p => p.ProductId));
        Assert.Null(EntryRanking.Instance.FindEntryByNameAlpha("e"));
    }

    [Fact]
    public void PassTimersPreferTheRunningAutoTimerAndALapsedPassHasNoResources()
    {
        var pass = new PassProductInfo();
        pass.LoadFromJson(Json("{'passType':0,'skuAuto':'pass10b_web','skuManual':'','msUntilExpireAuto':'0','msUntilExpireManual':'5999'," +
            "'choices':3,'discount':20,'undos':5,'msUntilRefill':'1000'}"));
        try
        {
            Assert.True(pass.HasAnyTimeLeft());
            Assert.InRange(pass.GetActiveTimerSeconds(), 4, 5);
            Assert.Equal((3, 20, 5), (pass.Choices, pass.Discount, pass.Undos));
            Assert.True(pass.MatchesAnySku("pass10_ru"));
            Assert.False(pass.MatchesAnySku(""));

            pass.LoadFromJson(Json("{'passType':0,'skuAuto':'a','skuManual':'m','msUntilExpireAuto':'90000','msUntilExpireManual':'5999'," +
                "'choices':3,'discount':20,'undos':5,'msUntilRefill':'1000'}"));
            Assert.InRange(pass.GetActiveTimerSeconds(), 89, 90);

            pass.LoadFromJson(Json("{'passType':0,'skuAuto':'a','skuManual':'m','msUntilExpireAuto':'999','msUntilExpireManual':'-5'," +
                "'choices':3,'discount':20,'undos':5,'msUntilRefill':'1000'}"));
            Assert.Equal((3, 20, 5), (pass.Choices, pass.Discount, pass.Undos));
            Assert.False(pass.HasAnyTimeLeft());
            pass.LoadFromJson(Json("{'passType':0,'skuAuto':'a','skuManual':'m','msUntilExpireAuto':'0','msUntilExpireManual':'0'," +
                "'choices':3,'discount':20,'undos':5,'msUntilRefill':'1000'}"));
            Assert.Equal((0, 0, 0, 0), (pass.Choices, pass.Discount, pass.Undos, pass.GetRefillSeconds()));
        }
        finally { pass.ReleaseAllTimers(); }
    }

    [Fact]
    public void AReceiptTakesItsOrderIdOrElseItsTokenAsTheTransaction()
    {
        var withOrder = new PurchaseReceipt(null, Json("{'productId':'diamonds_large','orderId':'GPA.1','purchaseToken':'tok','autoRenewing':true}"));
        Assert.Equal(("GPA.1", "diamonds_large", true), (withOrder.TransactionId, withOrder.ProductKey, withOrder.AutoRenewing));
        var tokenOnly = new PurchaseReceipt(null, Json("{'productId':'diamonds_large','orderId':'','purchaseToken':'tok'}"));
        JSONObject message = tokenOnly.GetPurchasePayloadMessages();
        Assert.Equal(("tok", "tok", "Xiaomi"), ((string)message["TransactionID"], (string)message["Payload"]["purchaseToken"], (string)message["Store"]));
        Assert.Equal(("", "USD"), (new PurchaseReceipt(null, null).TransactionId, new PurchaseReceipt(null, null).Currency));
    }
}
