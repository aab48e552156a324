/*
 * Drives one entry in a rewards list: based on rewardType it fills its description from a
 * localized template, refreshes a countdown about once a second, and routes button clicks to
 * popups, backend requests or dispatched events. The static fire-time fields and
 * hardAdCanBeWatched are shared by every instance and only read here, deciding whether timerBlock
 * shows and which click path runs. Start substitutes XXX/YYY/ZZZ tokens through ResolveStringVars,
 * which for several types scales a base value with GetPassMultipliedReward. extraData is used as a
 * live event key, a product key or an integer index, depending on the type.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RewardOption : MonoBehaviour {

/// <summary>
/// The free pass pair is passed to RequestStartFreePass as the success and exception event names;
/// the click constants below are dispatched by the click handlers.
/// </summary>
public const string onStartFreePassSuccess = "OnStartFreePassSuccess";
public const string onStartFreePassException = "OnStartFreePassException";

public const string onEmailSubscribeSuccess = "OnEmailSubscribeSuccess";
public const string onEmailSubscribeException = "OnEmailSubscribeException";

public const string onEmailUnsubscribeSuccess = "OnEmailUnsubscribeSuccess";
public const string onEmailUnsubscribeException = "OnEmailUnsubscribeException";

public const string onRewardOptionProfileClick = "OnRewardOptionProfileClick";
public const string onRewardFirstEpisodeClick = "OnRewardFirstEpisodeClick";
public const string onRewardSubsequentEpisodeClick = "OnRewardSubsequentEpisodeClick";
public const string onRewardReplayEpisodeClick = "OnRewardReplayEpisodeClick";
public const string onRewardStoryCompleteClick = "OnRewardStoryCompleteClick";
public const string onRewardFreeDiamondsClick = "OnRewardFreeDiamondsClick";
public const string onRewardFreeSpinsClick = "OnRewardFreeSpinsClick";
/// <summary>
/// Dispatched by OnActionSecondaryClick only after the anthology index has been stored.
/// </summary>
public const string onRewardFreePassPlayStory = "OnRewardFreePassPlayStore";

public RewardSource rewardType;
public VerticalLayoutGroup textLayout;
public TextMeshProUGUI textTitle;
public TextMeshProUGUI textDescription;
public GameObject timerBlock;
public GameObject imageSandglass;
public GameObject imageLock;
public TextMeshProUGUI textTimer;
public Button button;
public Button buttonSecondary;
/// <summary>
/// Localization id of the description template; a negative value (the default -1) leaves
/// textDescription as authored.
/// </summary>
public int customTextDescriptionStringIndexClient = -1;

/// <summary>
/// Remaining seconds shared by all instances; a value above zero keeps the spin and daily login
/// entries in their waiting state.
/// </summary>
public static int energyFireTime = 0;
public static int hardAdFireTime = 0;
public static int dailyRewardFireTime = 0;
public static int spinFireTime = 0;
/// <summary>
/// While false, the free diamonds entry shows its timer and a click dispatches
/// onRewardFreeDiamondsClick without closing the rewards item.
/// </summary>
public static bool hardAdCanBeWatched = false;

private static float UPDATE_INTERVAL = 1f;
public string extraData;

/// <summary>
/// Live event looked up again on each free pass tick, so a changed event is picked up within a
/// second.
/// </summary>
private RemoteConfigRecord currentFireTimer;
private float timeCount;


/// <summary>
/// The title's maximum font size is 32 for Russian or English and 30 otherwise; TextMeshPro uses it
/// when auto-sizing is on.
/// </summary>
private void Awake() {
    if (LanguageManager.Instance.GetSelectedLanguage() == LanguageCode.ru || LanguageManager.Instance.GetSelectedLanguage() == LanguageCode.en) {
        (textTitle).fontSizeMax = 32f;
    } else {
        (textTitle).fontSizeMax = 30f;
    }
}
private void Start() {
    // The rebuild waits until the end of the frame, so the vertical layout also measures the
    // description text assigned below.
    StartCoroutine(RebuildLayoutNextFrame(textLayout.GetComponent<RectTransform>()));
    if (customTextDescriptionStringIndexClient >= 0) {
        string format = (LocalizationManager2.Instance).GetLocalizedTextById(customTextDescriptionStringIndexClient);
        string resolvedString = ResolveStringVars(format);
        textDescription.text = resolvedString;
        textDescription.SetText(resolvedString);
    }
}
private void OnEnable() {
    // Starting above the interval makes the first Update after enabling refresh at once instead of
    // after a second.
    timeCount = UPDATE_INTERVAL + 1f;
}
private void Update() {
    timeCount += Time.deltaTime;
    // With a deltaTime of 0.016, about 63 frames pass before timeCount exceeds 1; the leftover
    // fraction is dropped when it resets.
    if (timeCount > UPDATE_INTERVAL) {
        // For free pass and free tea the timer text is only refreshed, never shown or hidden, by
        // this method.
        if (rewardType == RewardSource.rewardFreePass && timerBlock.gameObject.activeSelf) {
            if (LiveEventsManager.Instance.LiveEventActive(extraData)) {
                currentFireTimer = LiveEventsManager.Instance.GetLiveEvent(extraData);
                if (currentFireTimer != null) {
                    // The cast truncates, so 59.9 remaining seconds are shown as 59.
                    textTimer.SetText(GameUtils.FormatDurationHms((int) (currentFireTimer.PrimaryBucket.GetRemainingSeconds())));
                }
            }
        } else if (rewardType == RewardSource.rewardFreeTea && timerBlock.gameObject.activeSelf) {
            textTimer.SetText(GameUtils.FormatDurationHms(energyFireTime));
        } else if (rewardType == RewardSource.rewardFreeDiamonds) {
            if (!hardAdCanBeWatched) {
                if (!timerBlock.gameObject.activeSelf) {
                    timerBlock.gameObject.SetActive(true);
                }
                textTimer.SetText(GameUtils.FormatDurationHms(hardAdFireTime));
            } else {
                if (timerBlock.gameObject.activeSelf) {
                    timerBlock.gameObject.SetActive(false);
                }
            }
        } else if (rewardType == RewardSource.rewardSpinWheel) {
            // The spin timer shows only while a countdown runs and the key balance is below the
            // GetMfsValue result for the active game pass entry.
            if (spinFireTime > 0 && (Account.Instance2.Keys.Value()) < (GameBalance.Instance.GetMfsValue(EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true)))) {
                if (!timerBlock.gameObject.activeSelf) {
                    timerBlock.gameObject.SetActive(true);
                }
                textTimer.SetText(GameUtils.FormatDurationHms(spinFireTime));
            } else {
                if (timerBlock.gameObject.activeSelf) {
                    timerBlock.gameObject.SetActive(false);
                }
            }
        } else if (rewardType == RewardSource.rewardDailyLogin) {
            if (dailyRewardFireTime > 0) {
                if (!timerBlock.gameObject.activeSelf) {
                    timerBlock.gameObject.SetActive(true);
                }
                textTimer.SetText(GameUtils.FormatDurationHms(dailyRewardFireTime));
            } else {
                if (timerBlock.gameObject.activeSelf) {
                    timerBlock.gameObject.SetActive(false);
                }
            }
        }
        // Reset for every type, so types with no timer just pass through once a second.
        timeCount = 0f;
    }
}
private void OnOfferFadeInComplete() {
    EventDispatcher.Instance.Dispatch("OnPopupOfferManagerContinueToPurchasingScreen", 0f);
    (CommonUserInterface.Instance.GetPurchasingViewManager()).Show(false);
}
/// <summary>
/// Replaces template tokens with values chosen by rewardType. Types not listed, and offers whose
/// product lookups return null, get the template back unchanged. For example, if GetFacr returns 5,
/// "Earn XXX" becomes "Earn 5".
/// </summary>
private string ResolveStringVars(string format) {
    string resolvedString = format;
    if (rewardType == RewardSource.rewardOffer) {
        LocalizedTextResolver productData = (PurchaseManagerBridge.Instance).GetPurchaseManager().GetProductData(extraData);
        ProductInfo productBalanceData = EntryRanking.Instance.FindEntryByNameAlpha(extraData);
        if (productBalanceData != null && productData != null) {
            string priceStore;
            // The price label comes from BuildRubLabel when CanShowCoverCard is true; otherwise it
            // is "USD " followed by Suffix.
            if (productBalanceData.CanShowCoverCard()) {
                priceStore = productBalanceData.BuildRubLabel();
            } else {
                priceStore = "USD " + productBalanceData.Suffix;
            } 
            resolvedString = resolvedString.Replace("XXX", productBalanceData.Energy.ToString());
            resolvedString = resolvedString.Replace("YYY", productBalanceData.Hearts.ToString());
            resolvedString = resolvedString.Replace("ZZZ", priceStore);
        } else {
            GameUtils.LogDebugIfOn("RewardOption.ResolveStringVars() - productBalanceData or productData is null.");
        }
    } else if (rewardType == RewardSource.rewardFirstEpisode) {
        resolvedString = resolvedString.Replace("XXX", (GameBalance.Instance.GetFacr()).ToString() ?? "");
    } else if (rewardType == RewardSource.rewardSubsequentEpisode) {
        resolvedString = resolvedString.Replace("XXX", (GameBalance.Instance.GetHcfcValue(EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true))).ToString() ?? "");
        // Subsequent and replay episodes share the index 1 figure for YYY, while free diamonds
        // uses index 0.
        resolvedString = resolvedString.Replace("YYY", (GetPassMultipliedReward(1)).ToString() ?? "");
    } else if (rewardType == RewardSource.rewardReplayEpisode) {
        resolvedString = resolvedString.Replace("XXX", (GameBalance.Instance.GetBlankKeyIntFourth()).ToString() ?? "");
        resolvedString = resolvedString.Replace("YYY", (GetPassMultipliedReward(1)).ToString() ?? "");
    } else if (rewardType == RewardSource.rewardStoryComplete) {
        resolvedString = resolvedString.Replace("XXX", (GameBalance.Instance.GetLacr()).ToString() ?? "");
    } else if (rewardType == RewardSource.rewardFreeDiamonds) {
        resolvedString = resolvedString.Replace("XXX", (GetPassMultipliedReward(0)).ToString() ?? "");
    } else if (rewardType == RewardSource.rewardSpinWheel) {
        // Spin and tea durations are read for the active game pass entry and formatted as hours
        // and minutes.
        resolvedString = resolvedString.Replace("XXX", GameUtils.FormatDurationHoursMinutes(GameBalance.Instance.GetSrtValue(EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true))) ?? "");
    } else if (rewardType == RewardSource.rewardFreeTea) {
        resolvedString = resolvedString.Replace("XXX", GameUtils.FormatDurationHoursMinutes(GameBalance.Instance.GetErtValue(EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true))) ?? "");
    }
    return resolvedString;
}
/// <summary>
/// Checks rewardType in turn and returns after the first match; an unmatched type only logs a debug
/// message. The newsletter link is chosen by the selected language.
/// </summary>
public void OnActionClick() {
    if (rewardType == RewardSource.rewardNewsletterSubscribe) {
        if (LanguageManager.Instance.GetSelectedLanguage() == LanguageCode.ru) {
            Application.OpenURL(AssetsManager.Instance2.lobbyDataAsset.newsletterSignUpRu);
        } else {
            Application.OpenURL(AssetsManager.Instance2.lobbyDataAsset.newsletterSignUpEn);
        }
        return;
    }
    if (rewardType == RewardSource.rewardNewsletterUnsubscribe) {
        // no implementation
        return;
    }
    // Diamond rush, shopping day and tea party all open the same social selection.
    if (rewardType == RewardSource.rewardDiamondRush) {
        (CommonUserInterface.Instance).ShowSocialSelect();
        return;
    }
    if (rewardType == RewardSource.rewardShoppingDay) {
        (CommonUserInterface.Instance).ShowSocialSelect();
        return;
    }
    if (rewardType == RewardSource.rewardTeaParty) {
        (CommonUserInterface.Instance).ShowSocialSelect();
        return;
    }
    if (rewardType == RewardSource.rewardPromoCodes) {
        (CommonUserInterface.Instance).ShowPopupPromoCodes();
        return;
    }
    // The backend result comes back through the two event names, with extraData identifying the
    // free pass.
    if (rewardType == RewardSource.rewardFreePass) {
        (CommonUserInterface.Instance).ShowConnectingAnimation(96);
        (BackendOperationsManager.Instance2).RequestStartFreePass(extraData, onStartFreePassSuccess, onStartFreePassException);
        return;
    }
    // The purchase manager is initialized first; the purchasing view is shown only once the
    // fader's fade-in completes, through OnOfferFadeInComplete.
    if (rewardType == RewardSource.rewardOffer) {
        (PurchaseManagerBridge.Instance).GetPurchaseManager().Initialize();
        EventDispatcher.Instance.Dispatch("OnRewardsItemClose", 0f);
        (CommonUserInterface.Instance).GetFader().FadeIn(new TweenCallback(OnOfferFadeInComplete));
        return;
    }
    // The close event is dispatched with 0f and the type's own event with 0.15f, the same pairing
    // as the branches below.
    if (rewardType == RewardSource.rewardAchievements) {
        EventDispatcher.Instance.Dispatch("OnRewardsItemClose", 0f);
        EventDispatcher.Instance.Dispatch(onRewardOptionProfileClick, 0.15f);
        return;
    }
    if (rewardType == RewardSource.rewardFirstEpisode) {
        EventDispatcher.Instance.Dispatch("OnRewardsItemClose", 0f);
        EventDispatcher.Instance.Dispatch(onRewardFirstEpisodeClick, 0.15f);
        return;
    }
    if (rewardType == RewardSource.rewardSubsequentEpisode) {
        EventDispatcher.Instance.Dispatch("OnRewardsItemClose", 0f);
        EventDispatcher.Instance.Dispatch(onRewardSubsequentEpisodeClick, 0.15f);
        return;
    }
    if (rewardType == RewardSource.rewardReplayEpisode) {
        EventDispatcher.Instance.Dispatch("OnRewardsItemClose", 0f);
        EventDispatcher.Instance.Dispatch(onRewardReplayEpisodeClick, 0.15f);
        return;
    }
    if (rewardType == RewardSource.rewardStoryComplete) {
        EventDispatcher.Instance.Dispatch("OnRewardsItemClose", 0f);
        EventDispatcher.Instance.Dispatch(onRewardStoryCompleteClick, 0.15f);
        return;
    }
    if (rewardType == RewardSource.rewardFreeDiamonds) {
        // When no ad can be watched, the event is dispatched with 0f and no close, so the rewards
        // item stays open for the handler.
        if (hardAdCanBeWatched) {
            EventDispatcher.Instance.Dispatch("OnRewardsItemClose", 0f);
            EventDispatcher.Instance.Dispatch(onRewardFreeDiamondsClick, 0.15f);
        } else {
            EventDispatcher.Instance.Dispatch(onRewardFreeDiamondsClick, 0f);
        }
        return;
    }
    if (rewardType == RewardSource.rewardSpinWheel) {
        // This test differs from Update's: any positive key balance takes the closing path here.
        // With spinFireTime 300 and 0 keys, the item stays open and the event is dispatched with
        // 0f.
        if (spinFireTime <= 0 || (Account.Instance2.Keys.Value()) > 0) {
            EventDispatcher.Instance.Dispatch("OnRewardsItemClose", 0f);
            EventDispatcher.Instance.Dispatch(onRewardFreeSpinsClick, 0.15f);
        } else {
            EventDispatcher.Instance.Dispatch(onRewardFreeSpinsClick, 0f);
        }
        return;
    }
    if (rewardType == RewardSource.rewardDailyLogin) {
        // While the daily reward is still counting down, an informational popup is shown; once it
        // is ready, a basic sync is forced.
        if (dailyRewardFireTime > 0) {
            (CommonUserInterface.Instance).ShowGenericPopup((LocalizationManager2.Instance).GetLocalizedText("energyhinttitle"), (LocalizationManager2.Instance).GetLocalizedText("newrewardsdailywaiting"), (LocalizationManager2.Instance).GetLocalizedText("ok"), UiScreenId.popupIncentAd0Failed, 0f, 28);
        } else {
            (ApplicationFocusManager.Instance).ForceBasicSync();
        }
        return;
    }
    GameUtils.LogDebugIfOn("RewardOption.OnActionClick() - rewardType " + rewardType.ToString() + " not implemented.");
}
/// <summary>
/// Only the free pass type has a secondary action. extraData is parsed into the static anthology
/// index before the events fire. If it is null, not numeric or outside the int range, the index is
/// reset to -1, the exception is logged and no event is dispatched.
/// </summary>
public void OnActionSecondaryClick() {
    if (rewardType == RewardSource.rewardFreePass) {
        try {
            SceneLobbyManager2.freePlayPassAnthologyIndex = int.Parse(extraData);
            EventDispatcher.Instance.Dispatch("OnRewardsItemClose", 0f);
            EventDispatcher.Instance.Dispatch(onRewardFreePassPlayStory, 0.15f);
        } catch (System.Exception e) {
            SceneLobbyManager2.freePlayPassAnthologyIndex = -1;
            GameUtils.LogException3(e);
        }
    } else {
        GameUtils.LogDebugIfOn("RewardOption.OnActionSecondaryClick() - rewardType " + rewardType.ToString() + " not implemented.");
    }
}
/// <summary>
/// Waits for the end of the current frame, then forces the layout rebuild on the given transform.
/// </summary>
private IEnumerator RebuildLayoutNextFrame(RectTransform rectTransform) {
    yield return  new WaitForEndOfFrame();
    LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
}
/// <summary>
/// Returns GetIahcValue for the index multiplied by a game pass factor. The factor is 1 unless the
/// game pass entry exists and has time left; then it comes from the incent ad multiplier slot, with
/// the last argument true when CoinLimit equals 1. Example: base 10 and factor 2 give 20.
/// </summary>
private int GetPassMultipliedReward(int _figureIndex) {
    PassCategory passKey = PassCategory.gamePass;
    PassProductInfo multiplierDataGP = EntryRegistry.GetEntryByKeyWithFallback(passKey);
    int multiplierGP = 1;
    if (multiplierDataGP != null && multiplierDataGP.HasAnyTimeLeft()) {
        multiplierGP = (GameBalance.Instance).GetPurchaseSlotValueAlt((GameBalance.Instance.GetGpskuWithSuffix(multiplierDataGP.PassType)), GamePassBalanceKey.gpbpIncentAdMultiplier, 1 == Account.Instance2.CoinLimit);
    }
    return (GameBalance.Instance.GetIahcValue(_figureIndex)) * multiplierGP;
}
}
