/*
 * Runs a wheel-of-fortune screen. Pressing the spin button starts an endless DOTween rotation.
 * Releasing it spends one spin key and sends a backend request. The backend's success or exception
 * event then stops the wheel on a slot chosen from the static result fields, and a reward popup
 * follows. Around that loop it keeps a regenerating spin-key countdown, a double-odds toggle with
 * boosted percentage labels, and a card-chance offer badge. It also runs three asset-bundle
 * download flows (card, live profile theme, cutscene) that share one retry counter. Dispatcher
 * handlers are subscribed in OnEnable and removed in OnDisable, so they are reached only while the
 * component is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;

/// <summary>
/// Every serialized reference is dereferenced without a null check, except starsAnimation in
/// OnDestroy, so all of them need to be assigned in the Inspector.
/// </summary>
public class WheelItem : MonoBehaviour
{
    /// <summary>
    /// Static spin outcome read after the backend success event. A value above zero stops the wheel
    /// on spinWheelReward's slot; zero or less stops it on the gems slot.
    /// </summary>
    public static int spinWheelResult = 0;
    /// <summary>
    /// Cast to WheelOfFortuneReward both for the stop slot and for the message branch in
    /// SpinRewardRoutine. A value missing from the slot table built in Start makes StopWheelAt
    /// throw KeyNotFoundException.
    /// </summary>
    public static int spinWheelReward = 0;
    /// <summary>
    /// Amount substituted for XXX in resource reward messages.
    /// </summary>
    public static int spinWheelAmount = 1;
    /// <summary>
    /// Card id for card rewards. A negative value makes SpinRewardRoutine log a debug line instead
    /// of showing a card popup.
    /// </summary>
    public static int spinWheelCardIndex = -1;
    /// <summary>
    /// Delay handed to SpinsFireScheduler.ResetWithDelay in Awake, after a focus sync and after
    /// each successful spin. The regular delay between regenerated keys in UpdateSpinsTimer comes
    /// from GameBalance instead.
    /// </summary>
    public static int spinsFireTime = 1000000;
    /// <summary>
    /// When the reward is gems and this equals 1, the reward becomes a live profile theme instead
    /// of currency.
    /// </summary>
    public static int spinWheelRewardSubcategory = 0;
    /// <summary>
    /// Theme id used to check for, download and show the live profile theme.
    /// </summary>
    public static int spinWheelRewardSubcategoryValue = 0;
    /// <summary>
    /// Static, so it outlives this component being disabled or recreated. Once OnDoubleOddsAccepted
    /// sets it, boosted odds apply just as they do while Tickets is above zero.
    /// </summary>
    public static bool doubleOddsRequested = false;
    /// <summary>
    /// Seconds for one -360 degree turn of the looping spin tween.
    /// </summary>
    private float spinLoopDuration = 0.8f;

    /// <summary>
    /// Percentage labels, one per reward, are filled by RefreshDropChances. The Card0 to Card4
    /// labels each pair with a count badge and count text filled by RefreshCardCounters.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI wofResourcesGems;
    [SerializeField]
    private TextMeshProUGUI wofResourcesTea;
    [SerializeField]
    private TextMeshProUGUI wofResourcesSp0;
    [SerializeField]
    private TextMeshProUGUI wofResourcesSp1;
    [SerializeField]
    private TextMeshProUGUI wofResourcesSp2;
    [SerializeField]
    private TextMeshProUGUI wofResourcesCard0;
    [SerializeField]
    private GameObject wofResourcesCard0ActiveNumberImage;
    [SerializeField]
    private TextMeshProUGUI wofResourcesCard0ActiveNumberText;
    [SerializeField]
    private TextMeshProUGUI wofResourcesCard1;
    [SerializeField]
    private GameObject wofResourcesCard1ActiveNumberImage;
    [SerializeField]
    private TextMeshProUGUI wofResourcesCard1ActiveNumberText;
    [SerializeField]
    private TextMeshProUGUI wofResourcesCard2;
    [SerializeField]
    private GameObject wofResourcesCard2ActiveNumberImage;
    [SerializeField]
    private TextMeshProUGUI wofResourcesCard2ActiveNumberText;
    [SerializeField]
    private TextMeshProUGUI wofResourcesCard3;
    [SerializeField]
    private GameObject wofResourcesCard3ActiveNumberImage;
    [SerializeField]
    private TextMeshProUGUI wofResourcesCard3ActiveNumberText;
    [SerializeField]
    private TextMeshProUGUI wofResourcesCard4;
    [SerializeField]
    private GameObject wofResourcesCard4ActiveNumberImage;
    [SerializeField]
    private TextMeshProUGUI wofResourcesCard4ActiveNumberText;
    [SerializeField]
    private TextMeshProUGUI spinsText;
    /// <summary>
    /// Countdown to the next regenerated key, shown only while Keys is below the game-pass cap.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI timerText;
    /// <summary>
    /// Shown while boosted odds are active, together with increaseDropChancesIcons.
    /// </summary>
    [SerializeField]
    private GameObject doubleOddsIconButton;
    /// <summary>
    /// Transform that both the spin loop and the stopping tween rotate.
    /// </summary>
    [SerializeField]
    private GameObject wheelAnimation;
    [SerializeField]
    private GameObject wheelBlurAnimation;
    /// <summary>
    /// Hidden while spinning and shown again once the wheel settles.
    /// </summary>
    [SerializeField]
    private UnityEngine.UI.Image selectorLightAnimation;
    /// <summary>
    /// Stars frame animation. After each stop its Image is faded out, and the end of that fade
    /// re-enables the spin button.
    /// </summary>
    [SerializeField]
    private ImageFrameAnimation starsAnimation;
    [SerializeField]
    private TextMeshProUGUI spinWheelText;
    [SerializeField]
    private UnityEngine.UI.Button spinWheelButton;
    /// <summary>
    /// Disabled together with the spin button from release until the stars fade ends, which blocks
    /// new presses during a spin.
    /// </summary>
    [SerializeField]
    private UnityEngine.EventSystems.EventTrigger spinWheelEventTrigger;
    [SerializeField]
    private TextMeshProUGUI doubleCardsOddsText;
    [SerializeField]
    private UnityEngine.UI.Button doubleCardsOddsButton;
    [SerializeField]
    private GameObject guaranteedCardDropIconButton;
    [SerializeField]
    private TextMeshProUGUI doubleCardsOddsTitle;
    /// <summary>
    /// Card-chance offer badge. Its text shows the offer code plus one.
    /// </summary>
    [SerializeField]
    private GameObject increasedVolDropChances;
    [SerializeField]
    private TextMeshProUGUI increasedVolDropChancesText;

    /// <summary>
    /// Press/release pair. PointerDown only increments spinRequestCount when both counts are equal,
    /// and PointerUp only increments spinProcessedCount when they differ, so the request count is
    /// never more than one ahead.
    /// </summary>
    private int spinRequestCount = 0;
    private int spinProcessedCount = 0;
    /// <summary>
    /// Endless spin tween. Killing it runs OnSpinLoopKilled through its OnKill callback, and that
    /// callback starts the stopping tween.
    /// </summary>
    private Tween spinTween = null;
    /// <summary>
    /// Slot 0 to 9 that the stopping tween aims at; the ten slots are 36 degrees apart.
    /// </summary>
    private int targetSlotIndex = 0;
    /// <summary>
    /// Built in Start. StopWheelAt reads it, so it has to exist before any backend reply arrives.
    /// </summary>
    private Dictionary<WheelOfFortuneReward, int> rewardSlotIndices = null;
    /// <summary>
    /// Scale captured in Start and restored in PreCloseFocus.
    /// </summary>
    private Vector3 initialScale;

    /// <summary>
    /// Each event name is used both as a dispatcher subscription key and as a callback name passed
    /// to the backend or the asset manager, so the string has to stay identical in both places.
    /// </summary>
    public const string onBackendRequestSpinWheelSuccess = "OnBackendRequestSpinWheelSuccess";
    public const string onBackendRequestSpinWheelException = "OnBackendRequestSpinWheelException";
    public const string onSpinsUnlockContinueToPurchasingScreen = "OnSpinsUnlockContinueToPurchasingScreen";
    private const string onAllCollectableCardsDownloadSuccess = "OnAllCollectableCardsDownloadSuccess";
    private const string onAllCollectableCardsDownloadFailed = "OnAllCollectableCardsDownloadFailed";
    private const string onCutsceneViewAssetBundleFolderInitializeSuccess = "OnCutsceneViewAssetBundleFolderInitializeSuccess";
    private const string onCutsceneViewAssetsDownloadSuccess = "OnCutsceneViewAssetsDownloadSuccess";
    private const string onCutsceneViewAssetsDownloadFailed = "OnCutsceneViewAssetsDownloadFailed";
    private const string onLiveProfileThemeDownloadSuccess = "OnLiveProfileThemeDownloadSuccess";
    private const string onLiveProfileThemeDownloadFailed = "OnLiveProfileThemeDownloadFailed";
    /// <summary>
    /// Dispatched just before the cutscene view is shown.
    /// </summary>
    public const string onCutsceneViewShowWI = "OnCutsceneViewShowWI";
    /// <summary>
    /// Pooled countdown to the next regenerated key. It is acquired in Awake and released in
    /// OnDestroy.
    /// </summary>
    private PooledTimer SpinsFireScheduler = null;
    /// <summary>
    /// Spin pack 0 to 2 picked in the purchase popup, read later by PurchaseProductWeb.
    /// </summary>
    private int selectedProductIndex = 0;
    /// <summary>
    /// Consecutive download failures, shared by the card, live theme and cutscene flows. Any
    /// success resets it.
    /// </summary>
    private int downloadWaitCount = 0;
    /// <summary>
    /// Per-reward boost markers shown and hidden with the double-odds state.
    /// </summary>
    public List<GameObject> increaseDropChancesIcons = new List<GameObject>();
    /// <summary>
    /// Lobby canvases and cameras are turned off while the cutscene view shows and turned back on
    /// when it is left.
    /// </summary>
    public List<Canvas> lobbyCanvases = new List<Canvas>();
    public List<Camera> lobbyCameras = new List<Camera>();
    /// <summary>
    /// Cutscene record set by ViewCutscene and read by the folder routine, the asset routine and
    /// ShowCutsceneView. Those dereference it, so ViewCutscene has to run first.
    /// </summary>
    private TextRecord StoryState = null;
    /// <summary>
    /// Becomes true only on a backend success. OnWheelStopped uses it to choose between paying out
    /// and just resuming the UI.
    /// </summary>
    private bool spinResultReceived = false;
    /// <summary>
    /// Current card-chance offer or null. It is passed to the spin request even when too little
    /// time remains for the badge to show.
    /// </summary>
    private OfferRecord volChancesOffer = null;
    /// <summary>
    /// Seconds since the last offer expiry reset; Update compares it with offerCheckInterval.
    /// </summary>
    private float offerCheckElapsed = 0f;
    private static float offerCheckInterval = 1f;

    /// <summary>
    /// Handles a failed spin request. It shows an error, re-reads the labels and stops the wheel on
    /// the gems slot. Because spinResultReceived is false, OnWheelStopped then only resumes the UI
    /// and pays nothing out.
    /// </summary>
    private void OnSpinWheelRequestException()
    {
        spinResultReceived = false;
        CommonUserInterface.Instance.HideConnectingAnimation();
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("app42error"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupBackendError, 0f, 28);
        RefreshSpinsText();
        RefreshDoubleOdds();
        RefreshGuaranteedCardIcon();
        // The stop still runs the full deceleration and stars fade, which is what re-enables the
        // spin button after a failure.
        StopWheelAt(WheelOfFortuneReward.wofResourcesGems);
    }

    /// <summary>
    /// Refreshes every counter and label and subscribes the dispatcher handlers. It then shows at
    /// most one intro popup: the first-visit tutorial, or else the card-chance offer.
    /// </summary>
    private void OnEnable()
    {
        // Puts the timer past its interval so Update can test offer expiry on the first frame.
        offerCheckElapsed = offerCheckInterval + 1f;
        // Has to run before the offer test at the end of this method, which reads volChancesOffer.
        RefreshVolChancesOffer();
        RefreshCardCounters();
        RefreshSpinsText();
        RefreshDoubleOdds();
        RefreshGuaranteedCardIcon();
        doubleCardsOddsText.text = GameBalance.Instance.GetWofcoic().ToString();
        doubleCardsOddsText.SetText(GameBalance.Instance.GetWofcoic().ToString());

        // Coddsm picks the wording: 2 or less uses wofbutton1, anything higher uses wofbutton3.
        // The click and hint handlers use the same split.
        if (GameBalance.Instance.GetCoddsm() <= 2)
        {
            doubleCardsOddsTitle.text = LocalizationManager2.Instance.GetLocalizedText("wofbutton1");
            doubleCardsOddsTitle.SetText(LocalizationManager2.Instance.GetLocalizedText("wofbutton1"));
        }
        else
        {
            doubleCardsOddsTitle.text = LocalizationManager2.Instance.GetLocalizedText("wofbutton3");
            doubleCardsOddsTitle.SetText(LocalizationManager2.Instance.GetLocalizedText("wofbutton3"));
        }

        // Each subscription here has a matching UnsubscribeC in OnDisable; keep them in pairs.
        EventDispatcher.Instance.Subscribe(onBackendRequestSpinWheelSuccess, OnSpinWheelRequestSuccess);
        EventDispatcher.Instance.Subscribe(onBackendRequestSpinWheelException, OnSpinWheelRequestException);
        EventDispatcher.Instance.Subscribe("OnApplicationFocusBasicSyncSuccess", OnApplicationFocusBasicSyncSuccess);
        EventDispatcher.Instance.Subscribe("OnPurchasingViewLeave", OnPurchasingViewLeave);
        EventDispatcher.Instance.Subscribe(onAllCollectableCardsDownloadSuccess, OnAllCollectableCardsDownloadSuccess);
        EventDispatcher.Instance.Subscribe(onAllCollectableCardsDownloadFailed, OnAllCollectableCardsDownloadFailed);
        EventDispatcher.Instance.Subscribe("OnFullscreenCardOptionClick", ViewCardCutscene);
        EventDispatcher.Instance.Subscribe(onCutsceneViewAssetBundleFolderInitializeSuccess, OnCutsceneFolderInitialized);
        EventDispatcher.Instance.Subscribe(onCutsceneViewAssetsDownloadSuccess, OnCutsceneViewAssetsDownloadSuccess);
        EventDispatcher.Instance.Subscribe(onCutsceneViewAssetsDownloadFailed, OnCutsceneViewAssetsDownloadFailed);
        EventDispatcher.Instance.Subscribe("OnCutsceneViewLeft", OnCutsceneViewLeft);
        EventDispatcher.Instance.Subscribe("OnFriendsGiftPopulCollectPart2", OnFriendsGiftCollectPart2);
        EventDispatcher.Instance.Subscribe(onLiveProfileThemeDownloadSuccess, OnLiveProfileThemeDownloadSuccess);
        EventDispatcher.Instance.Subscribe(onLiveProfileThemeDownloadFailed, OnLiveProfileThemeDownloadFailed);

        // Story flag 33 is set before the tutorial popup opens, so the tutorial appears on one
        // enable only, however the popup is dismissed.
        if (Account.Instance2.IsStoryFlagSet(33) == false)
        {
            Account.Instance2.AddToBucket(33);
            CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), LocalizationManager2.Instance.GetLocalizedText("woftutorial0"), LocalizationManager2.Instance.GetLocalizedText("continue"), UiScreenId.popupTools, 0.5f, 28);
        }
        else if (volChancesOffer != null && volChancesOffer.EndsIn.GetRemainingSeconds() > 60f && Account.Instance2.CurrentSlotIndex != volChancesOffer.ParseIapSkuCode2())
        {
            // The offer popup needs more than 60 seconds left and an offer code different from
            // CurrentSlotIndex. Storing the code here keeps later enables with the same code from
            // showing it again. The UI stays frozen until IncreasedVolPopupRoutine resumes it one
            // second later.
            CommonUserInterface.Instance.FreezeUX();
            Account.Instance2.CurrentSlotIndex = volChancesOffer.ParseIapSkuCode2();
            StartCoroutine(IncreasedVolPopupRoutine());
        }
    }

    /// <summary>
    /// Reopens the card options after a cutscene when PopupCardOptions set its flag. The flag is
    /// cleared first so this fires once, and nothing opens while the carousel is empty.
    /// </summary>
    public void OnPopupCardOptionsReopen()
    {
        if (PopupCardOptions.reopenCardOptionsFlag)
        {
            PopupCardOptions.reopenCardOptionsFlag = false;
            CardCarousel.Instance.RefreshAllCounts();
            if (CardCarousel.Instance.GetTotalCount() > 0)
            {
                ShowCardOptionsOrDownload();
            }
        }
    }

    /// <summary>
    /// Maps card resource indices 5 to 9 onto card groups 0 to 4; for example, index 7 gives group
    /// 2. Each group's count badge is visible only when the count is above zero.
    /// </summary>
    private void RefreshCardCounters()
    {
        for (int cardResourceIndex = 5; cardResourceIndex <= 9; cardResourceIndex++)
        {
            int relativeIndex = cardResourceIndex - 5;
            List<int> cards = JsonRecordTable.Instance.CollectSupportedIds(relativeIndex);

            if (relativeIndex == 0)
            {
                wofResourcesCard0ActiveNumberImage.SetActive(cards.Count > 0);
                wofResourcesCard0ActiveNumberText.text = cards.Count.ToString();
                wofResourcesCard0ActiveNumberText.SetText(cards.Count.ToString());
            }
            else if (relativeIndex == 1)
            {
                wofResourcesCard1ActiveNumberImage.SetActive(cards.Count > 0);
                wofResourcesCard1ActiveNumberText.text = cards.Count.ToString();
                wofResourcesCard1ActiveNumberText.SetText(cards.Count.ToString());
            }
            else if (relativeIndex == 2)
            {
                wofResourcesCard2ActiveNumberImage.SetActive(cards.Count > 0);
                wofResourcesCard2ActiveNumberText.text = cards.Count.ToString();
                wofResourcesCard2ActiveNumberText.SetText(cards.Count.ToString());
            }
            else if (relativeIndex == 3)
            {
                wofResourcesCard3ActiveNumberImage.SetActive(cards.Count > 0);
                wofResourcesCard3ActiveNumberText.text = cards.Count.ToString();
                wofResourcesCard3ActiveNumberText.SetText(cards.Count.ToString());
            }
            else if (relativeIndex == 4)
            {
                wofResourcesCard4ActiveNumberImage.SetActive(cards.Count > 0);
                wofResourcesCard4ActiveNumberText.text = cards.Count.ToString();
                wofResourcesCard4ActiveNumberText.SetText(cards.Count.ToString());
            }
        }
    }

    /// <summary>
    /// End of the post-spin stars fade. This is the only place the spin button and its trigger are
    /// re-enabled after a release disables them.
    /// </summary>
    private void OnStarsFadeOutComplete()
    {
        starsAnimation.gameObject.SetActive(false);
        SetButtonInteractable(spinWheelButton, true);
        spinWheelEventTrigger.enabled = true;
    }

    public void OnSpinsInfoClick()
    {
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), LocalizationManager2.Instance.GetLocalizedText("spinsamounthint"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
    }

    /// <summary>
    /// Ignored while odds are already boosted, by remaining tickets or by an earlier request.
    /// Otherwise it asks for confirmation, with wording chosen by Coddsm.
    /// </summary>
    public void OnDoubleCardsOddsClick()
    {
        if (Account.Instance2.Tickets.Value() > 0 || doubleOddsRequested == true) return;
        if (GameBalance.Instance.GetCoddsm() <= 2)
        {
            CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("areyousure"), LocalizationManager2.Instance.GetLocalizedText("woftutorial1"), LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), OnDoubleOddsAccepted, OnDoubleOddsDeclined, UiScreenId.popupTools, 0f, 28);
        }
        else
        {
            CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("areyousure"), LocalizationManager2.Instance.GetLocalizedText("woftutorial3"), LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), OnDoubleOddsAccepted, OnDoubleOddsDeclined, UiScreenId.popupTools, 0f, 28);
        }
    }

    /// <summary>
    /// Icons are refreshed before the button changes so markers and button always agree.
    /// </summary>
    private void EnableDoubleOddsButton()
    {
        RefreshDoubleOddsIcons();
        SetButtonInteractable(doubleCardsOddsButton, true);
    }

    private void DisableDoubleOddsButton()
    {
        RefreshDoubleOddsIcons();
        SetButtonInteractable(doubleCardsOddsButton, false);
    }

    /// <summary>
    /// Last step of the cutscene chain. It fades in and only then shows the cutscene view, stops
    /// the music and clears the failure count.
    /// </summary>
    private void OnCutsceneViewAssetsDownloadSuccess()
    {
        CommonUserInterface.Instance.HideGenericPopupNoButtons();
        CommonUserInterface.Instance.HideConnectingAnimation();
        CommonUserInterface.Instance.GetFader().FadeIn(ShowCutsceneView);
        AudioManager.SharedInstance.KillMusic("", -1f);
        ResetDownloadWaitCount();
    }

    /// <summary>
    /// After a focus sync the regen countdown restarts from spinsFireTime, and every label is
    /// re-read from the account.
    /// </summary>
    private void OnApplicationFocusBasicSyncSuccess()
    {
        SpinsFireScheduler.ResetWithDelay(spinsFireTime);

        RefreshSpinsText();
        RefreshDoubleOdds();
        RefreshGuaranteedCardIcon();
    }

    /// <summary>
    /// Picks the landing slot, then kills the spin loop with completion. The kill fires
    /// OnSpinLoopKilled, which reads targetSlotIndex, so the assignment has to come first. A reward
    /// missing from rewardSlotIndices throws before the loop is stopped.
    /// </summary>
    private void StopWheelAt(WheelOfFortuneReward reward)
    {
        targetSlotIndex = rewardSlotIndices[reward];
        spinTween.Kill(true);
    }

    /// <summary>
    /// Shows one reward's odds as a two-decimal percent in localized key spinres&lt;index&gt;hint.
    /// For example, index 3 with 7.5 uses spinres3hint with XXX replaced by "7.50%". Boosted odds
    /// are used when tickets remain or double odds were requested.
    /// </summary>
    public void OnResourceDropChancesClick(int resourceIndex)
    {
        string message = LocalizationManager2.Instance.GetLocalizedText("spinres" + resourceIndex.ToString() + "hint");
        float percent = SheetTable.Instance.GetItemTotal((WheelOfFortuneReward)resourceIndex, Account.Instance2.Tickets.Value() > 0 || doubleOddsRequested);
        message = message.Replace("XXX", percent.ToString("F2") + "%");
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"),
            message, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupBonusUnlock, 0f, 28);
    }

    /// <summary>
    /// Starts the cutscene chain at folder initialization and is the retry target after cutscene
    /// failures. StoryState must already be set.
    /// </summary>
    public void DownloadAssetBundleFolder()
    {
        StartCoroutine(CutsceneFolderRoutine());
    }

    /// <summary>
    /// Counts a theme download failure and retries silently below the AppConfig.PageSize threshold.
    /// With a threshold of N, failures 1 to N-1 retry and failure N hides progress, logs, resets
    /// the counter and offers a retry. Declining that popup still shows the avatar popup.
    /// </summary>
    private void OnLiveProfileThemeDownloadFailed()
    {
        downloadWaitCount++;
        if (downloadWaitCount >= AppConfig.PageSize)
        {
            CommonUserInterface.Instance.HideConnectingAnimation();
            CommonUserInterface.Instance.HideGenericPopupNoButtons();
            FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.cdnActiv.ToString(), ClientEventCode.dldFail.ToString(), AnalyticsEventId.cdnWofToLpt.ToString(), false, false);
            downloadWaitCount = 0;

            CommonUserInterface.Instance.ShowGenericPopupTwoOverride(
                LocalizationManager2.Instance.GetLocalizedText("errortitle"),
                LocalizationManager2.Instance.GetLocalizedText("cdnerror"),
                LocalizationManager2.Instance.GetLocalizedText("retry"),
                ShowLiveAvatarOrDownload, ShowLiveAvatarPopup, UiScreenId.popupCdnDownloadFailed, 0f, 28);

            return;
        }

        ShowLiveAvatarOrDownload();
    }

    /// <summary>
    /// Looks up the card-chance offer. The badge shows the code plus one (code 0 shows "1"), and
    /// only while more than 60 seconds remain.
    /// </summary>
    private void RefreshVolChancesOffer()
    {
        volChancesOffer = EntryRegistry2.FindEntryOverThreshold(LiveOfferKind.liveOfferCardsVolChances);

        if (volChancesOffer != null && volChancesOffer.EndsIn.GetRemainingSeconds() > 60f)
        {
            increasedVolDropChances.SetActive(true);
            int index = volChancesOffer.ParseIapSkuCode2() + 1;
            increasedVolDropChancesText.text = index.ToString();
            increasedVolDropChancesText.SetText(index.ToString());
        }
        else
        {
            increasedVolDropChances.SetActive(false);
        }
    }

    /// <summary>
    /// Waits one second, then resumes the UI frozen in OnEnable and opens the offer popup.
    /// </summary>
    private IEnumerator IncreasedVolPopupRoutine()
    {
        yield return new WaitForSeconds(1f);

        CommonUserInterface.Instance.ResumeUX();
        OnIncreasedVolDropChancesClick();
    }

    private void OnPurchasePack1Click()
    {
        PurchaseSpinsPack(1);
    }

    /// <summary>
    /// Declining sets LastSlotIndex to -1, so the offer popup shows the declined label next time.
    /// </summary>
    private void OnVolChancesDeclined()
    {
        Account.Instance2.LastSlotIndex = -1;
        CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText(""), LocalizationManager2.Instance.GetLocalizedText(""), LocalizationManager2.Instance.GetLocalizedText("continue"),
            RefreshVolChancesBadge, UiScreenId.popupBackendError, 0.15f, 28);
    }

    /// <summary>
    /// Second step of a friends-gift collection. Both popup buttons refresh the guaranteed-card and
    /// odds displays.
    /// </summary>
    private void OnFriendsGiftCollectPart2()
    {
        CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("congratstitle"), LocalizationManager2.Instance.GetLocalizedText("wofcollectcarddone"), LocalizationManager2.Instance.GetLocalizedText("continue"),
            RefreshAfterPopup, RefreshAfterPopup, UiScreenId.popupBonusUnlock, 0f, 28);
    }

    /// <summary>
    /// Builds cutscene parameters for the card whose id arrives as the dispatcher's int payload,
    /// then hands them to ViewCutscene. Detail and Body have the form "abs" + number + "asp" +
    /// number; for example, eps 12 with epi 3 gives "abs12asp3".
    /// </summary>
    public void ViewCardCutscene()
    {
        int index = EventDispatcher.Instance.GetIntDataC();
        IncrementSettings profileData = CardCarousel.Instance.FindStatByIdBis(index);

        TextRecord cutsceneControlValues = new TextRecord();
        cutsceneControlValues.Title = JsonRecordTable.Instance.ReadEnvText(index);

        string giftStoryId = AssetLookup.GetEnvironmentIdForCardBody(index);
        // A non-empty environment id for the card body replaces the default title.
        if (giftStoryId.Length > 0)
        {
            cutsceneControlValues.Title = giftStoryId;
        }

        cutsceneControlValues.SectionCount = 2;
        cutsceneControlValues.Category = profileData.DisplayName;
        cutsceneControlValues.Label = JsonRecordTable.Instance.ReadMidText(index);
        cutsceneControlValues.BaseIndex = JsonRecordTable.Instance.ReadAntCount(index);
        // CutsceneFolderRoutine casts RecordVersion to AnthologyKind to choose the folder to
        // initialize.
        cutsceneControlValues.RecordVersion = cutsceneControlValues.BaseIndex + 1;

        int statusValue = JsonRecordTable.Instance.ReadEpiValue(index);
        // A non-negative supplementary pack index replaces the epi value in Detail.
        int overrideValue = AssetLookup.GetSupplementaryPackIndex(index);
        if (overrideValue >= 0) statusValue = overrideValue;

        cutsceneControlValues.Detail = "abs" + JsonRecordTable.Instance.ReadEpsValue(index).ToString() + "asp" + statusValue.ToString();
        cutsceneControlValues.Body = "abs" + JsonRecordTable.Instance.ReadMpsValue(index).ToString() + "asp" + JsonRecordTable.Instance.ReadMpiValue(index).ToString();
        cutsceneControlValues.Placement = profileData;
        ViewCutscene(cutsceneControlValues);
    }

    private void RefreshAfterPopup()
    {
        RefreshGuaranteedCardIcon();
        RefreshDoubleOdds();
    }

    /// <summary>
    /// The double-odds button is clickable only when no tickets remain and nothing was requested.
    /// The percentage labels are recomputed in both cases because the boosted flag changes them.
    /// </summary>
    private void RefreshDoubleOdds()
    {
        if (Account.Instance2.Tickets.Value() <= 0 && doubleOddsRequested == false)
        {
            EnableDoubleOddsButton();
        }
        else
        {
            DisableDoubleOddsButton();
        }

        RefreshDropChances();
    }

    private void OnPurchasePack2Click()
    {
        PurchaseSpinsPack(2);
    }

    /// <summary>
    /// Builds the offer popup text; volChancesOffer must be non-null. Cards of the offer's rarity
    /// are listed as numbered italic lines, with " (- )" added when a card has no stat entry or its
    /// Duration is zero or less. For example, three cards where the second lacks Duration give "1.
    /// A", "2. B (- )", "3. C".
    /// </summary>
    public void OnIncreasedVolDropChancesClick()
    {
        string body = LocalizationManager2.Instance.GetLocalizedText("cardsvolchancesbody0");
        List<int> cards = CardCarousel.Instance.GetCardIdsByRarity(volChancesOffer.ParseIapSkuCode2());
        body = body + "\n\n";

        for (int i = 0; i < cards.Count; i++)
        {
            string cardName = JsonRecordTable.Instance.LocalizedCardsTitle(cards[i]);
            int number = i + 1;
            IncrementSettings profile = CardCarousel.Instance.FindStatByIdBis(cards[i]);
            if (profile != null && profile.Duration > 0)
            {
                body = body + "<i>" + number.ToString() + ". " + cardName + "</i>";
            }
            else
            {
                body = body + "<i>" + number.ToString() + ". " + cardName + " (- )</i>";
            }

            // Newline only between entries, none after the last one.
            if (i != cards.Count - 1) body = body + "\n";
        }

        // XXX gets the one-based offer code and YYY the remaining time including days.
        int index = volChancesOffer.ParseIapSkuCode2() + 1;
        body = body + "\n\n";
        body = body + LocalizationManager2.Instance.GetLocalizedText("cardsvolchancesbody1");
        body = body.Replace("XXX", index.ToString());
        body = body.Replace("YYY", GameUtils.FormatDurationWithDays((int)volChancesOffer.EndsIn.GetRemainingSeconds(), true, false));

        // ZZZ gets the accepted label in green when LastSlotIndex matches this offer's code,
        // otherwise the declined label in red.
        if (Account.Instance2.LastSlotIndex == volChancesOffer.ParseIapSkuCode2())
        {
            body = body.Replace("ZZZ", "<color=#40BF4E>" + LocalizationManager2.Instance.GetLocalizedText("cardsvolchancesbtn0") + "</color>");
        }
        else
        {
            body = body.Replace("ZZZ", "<color=#FF7670>" + LocalizationManager2.Instance.GetLocalizedText("cardsvolchancesbtn1") + "</color>");
        }

        // Theme 0 swaps both colours by plain text replacement, so it depends on the exact hex
        // strings used above.
        if ((int)Account.Instance2.Theme == 0)
        {
            body = body.Replace("40BF4E", "51B334").Replace("FF7670", "FF5156");
        }

        string title = LocalizationManager2.Instance.GetLocalizedText("cardsvolchancestitle");
        CommonUserInterface.Instance.ShowGenericPopupWithTwoButtonsAndCloseOverride(title, body,
            LocalizationManager2.Instance.GetLocalizedText("cardsvolchancesbtn0"), LocalizationManager2.Instance.GetLocalizedText("cardsvolchancesbtn1"),
            OnVolChancesAccepted, OnVolChancesDeclined, RefreshVolChancesBadge,
            UiScreenId.popupTools, 0f, 24);
    }

    /// <summary>
    /// Shows the theme popup when the bundle is present, otherwise downloads it first. It is also
    /// the retry target for theme failures.
    /// </summary>
    private void ShowLiveAvatarOrDownload()
    {
        if (AssetLookup.HasLiveProfileTheme(spinWheelRewardSubcategoryValue))
        {
            ShowLiveAvatarPopup();
        }
        else
        {
            StartCoroutine(LiveProfileThemeRoutine());
        }
    }

    /// <summary>
    /// Turns on blur and stars, hides the selector light and starts an endless linear rotation.
    /// Incremental loops add another -360 degrees every 0.8 seconds, so the wheel turns until
    /// StopWheelAt kills the tween.
    /// </summary>
    private void StartWheelSpin()
    {
        PrepareWheelSpin();
        wheelBlurAnimation.SetActive(true);

        starsAnimation.gameObject.SetActive(true);
        starsAnimation.enabled = true;
        selectorLightAnimation.gameObject.SetActive(false);

        spinTween = wheelAnimation.transform.DORotate(new Vector3(0f, 0f, -360f), spinLoopDuration, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental).OnKill(OnSpinLoopKilled);
    }

    private void DisableLobbyCanvases()
    {
        for (int canvasIndex = 0; canvasIndex < lobbyCanvases.Count; canvasIndex++)
        {
            lobbyCanvases[canvasIndex].enabled = false;
        }
    }

    /// <summary>
    /// Refreshes the spins, double-odds and guaranteed-card displays when the purchasing view is
    /// left.
    /// </summary>
    public void OnPurchasingViewLeave()
    {
        RefreshSpinsText();
        RefreshDoubleOdds();
        RefreshGuaranteedCardIcon();
    }

    private void OnCutsceneFolderInitialized()
    {
        StartCoroutine(CutsceneAssetRoutine());
    }

    /// <summary>
    /// Stores the accepted offer code in LastSlotIndex, or -1 when there is no offer. Closing the
    /// confirmation restarts the badge.
    /// </summary>
    private void OnVolChancesAccepted()
    {
        if (volChancesOffer != null)
        {
            Account.Instance2.LastSlotIndex = volChancesOffer.ParseIapSkuCode2();
        }
        else
        {
            Account.Instance2.LastSlotIndex = -1;
        }

        CommonUserInterface.Instance.ShowGenericPopupOneOverride(
            LocalizationManager2.Instance.GetLocalizedText(""),
            LocalizationManager2.Instance.GetLocalizedText(""),
            LocalizationManager2.Instance.GetLocalizedText("continue"),
            RefreshVolChancesBadge, UiScreenId.popupBackendError, 0.15f, 28);
    }

    /// <summary>
    /// Stores the pack index for PurchaseProductWeb and initializes the purchase manager before the
    /// web purchase is built.
    /// </summary>
    private void PurchaseSpinsPack(int productIndex)
    {
        selectedProductIndex = productIndex;

        PurchaseManagerBridge.Instance.GetPurchaseManager().Initialize();
        PurchaseProductWeb();
    }

    private void RefreshDoubleOddsIcons()
    {
        if (Account.Instance2.Tickets.Value() <= 0 && doubleOddsRequested == false)
        {
            doubleOddsIconButton.SetActive(false);

            for (int i = 0; i < increaseDropChancesIcons.Count; i++)
            {
                increaseDropChancesIcons[i].SetActive(false);
            }
        }
        else
        {
            doubleOddsIconButton.SetActive(true);

            for (int i = 0; i < increaseDropChancesIcons.Count; i++)
            {
                increaseDropChancesIcons[i].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Writes all ten percentage labels with fewer decimals for larger odds: above 5 shows none,
    /// above 1 shows one, otherwise two. For example, 12.34 gives "12%", 3.456 gives "3.5%" and 0.5
    /// gives "0.50%". The decimal separator follows the current culture.
    /// </summary>
    private void RefreshDropChances()
    {
        // Reward values 0 to 9 are cast directly; a value with no matching branch below builds a
        // message that is never shown.
        for (int rewardIndex = 0; rewardIndex < 10; rewardIndex++)
        {
            WheelOfFortuneReward reward = (WheelOfFortuneReward)rewardIndex;
            float percent = SheetTable.Instance.GetItemTotal(reward, Account.Instance2.Tickets.Value() > 0 || doubleOddsRequested);
            string message = "";

            if (percent > 5f)
            {
                message = percent.ToString("F0") + "%";
            }
            else if (percent > 1f)
            {
                message = percent.ToString("F1") + "%";
            }
            else
            {
                message = percent.ToString("F2") + "%";
            }

            if (reward == WheelOfFortuneReward.wofResourcesGems)
            {
                wofResourcesGems.text = message;
                wofResourcesGems.SetText(message);
            }
            else if (reward == WheelOfFortuneReward.wofResourcesTea)
            {
                wofResourcesTea.text = message;
                wofResourcesTea.SetText(message);
            }
            else if (reward == WheelOfFortuneReward.wofResourcesSp0)
            {
                wofResourcesSp0.text = message;
                wofResourcesSp0.SetText(message);
            }
            else if (reward == WheelOfFortuneReward.wofResourcesSp1)
            {
                wofResourcesSp1.text = message;
                wofResourcesSp1.SetText(message);
            }
            else if (reward == WheelOfFortuneReward.wofResourcesSp2)
            {
                wofResourcesSp2.text = message;
                wofResourcesSp2.SetText(message);
            }
            else if (reward == WheelOfFortuneReward.wofResourcesCard0)
            {
                wofResourcesCard0.text = message;
                wofResourcesCard0.SetText(message);
            }
            else if (reward == WheelOfFortuneReward.wofResourcesCard1)
            {
                wofResourcesCard1.text = message;
                wofResourcesCard1.SetText(message);
            }
            else if (reward == WheelOfFortuneReward.wofResourcesCard2)
            {
                wofResourcesCard2.text = message;
                wofResourcesCard2.SetText(message);
            }
            else if (reward == WheelOfFortuneReward.wofResourcesCard3)
            {
                wofResourcesCard3.text = message;
                wofResourcesCard3.SetText(message);
            }
            else if (reward == WheelOfFortuneReward.wofResourcesCard4)
            {
                wofResourcesCard4.text = message;
                wofResourcesCard4.SetText(message);
            }
        }
    }

    /// <summary>
    /// Acquires the pooled timer once; later calls keep the existing one.
    /// </summary>
    private void EnsureSpinsFireScheduler()
    {
        if (SpinsFireScheduler == null)
        {
            SpinsFireScheduler = PooledTimer.Acquire(1000000f);
        }
    }

    /// <summary>
    /// Shows the won card's options with fireworks when its bundle exists. Otherwise it downloads
    /// the bundle, and the success handler calls back here.
    /// </summary>
    public void ShowCardOptionsOrDownload()
    {
        if (!AssetLookup.HasCollectableCard(spinWheelCardIndex))
        {
            StartCoroutine(CardDownloadRoutine());
        }
        else
        {
            EventDispatcher.Instance.Dispatch("OnLobbyStartFireworksEffectAutoHide", 0f);
            LobbyUserInterface.Instance.ShowPopupCardOptions(CardCarousel.Instance.GetCurrentCard(), null, GiftCardAction.viewGiftCardAsWon, "", null);
        }
    }

    /// <summary>
    /// Explains boosted odds with the remaining ticket count in XXX; wording follows the Coddsm
    /// split.
    /// </summary>
    public void OnDoubleOddsIconClick()
    {
        string message = "";
        if (GameBalance.Instance.GetCoddsm() <= 2)
        {
            message = LocalizationManager2.Instance.GetLocalizedText("spinsdoubleoddshint").Replace("XXX", Account.Instance2.Tickets.Value().ToString());
        }
        else
        {
            message = LocalizationManager2.Instance.GetLocalizedText("spinsdoubleoddshint3").Replace("XXX", Account.Instance2.Tickets.Value().ToString());
        }

        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"),
            message, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
    }

    private void OnPurchasePack0Click()
    {
        PurchaseSpinsPack(0);
    }

    /// <summary>
    /// Awake runs before OnEnable and Start, so the timer exists before any handler or Update
    /// touches it.
    /// </summary>
    private void Awake()
    {
        EnsureSpinsFireScheduler();
        SpinsFireScheduler.ResetWithDelay(spinsFireTime);
    }

    private void OnAllCollectableCardsDownloadSuccess()
    {
        CommonUserInterface.Instance.HideGenericPopupNoButtons();
        CommonUserInterface.Instance.HideConnectingAnimation();
        ResetDownloadWaitCount();

        ShowCardOptionsOrDownload();
    }

    /// <summary>
    /// Restores the lobby after a cutscene. Lobby music plays only when Multiplier is 1. Cameras
    /// and canvases come back on, cutscene bundle assets are destroyed, and then the card options
    /// reopen if requested.
    /// </summary>
    private void OnCutsceneViewLeft()
    {
        if (1 == Account.Instance2.Multiplier)
        {
            AudioManager.SharedInstance.PlayMusic("lobby", true, -1f, false);
        }

        EnableLobbyCameras();
        EnableLobbyCanvases();
        AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleCutsceneView, -1);
        OnPopupCardOptionsReopen();
    }

    /// <summary>
    /// Opens the selected pack's web purchase page with the device id appended as a uid query
    /// parameter. Both the store product data and the ranking entry for the SKU are needed;
    /// otherwise it only logs.
    /// </summary>
    public void PurchaseProductWeb()
    {
        LocalizedTextResolver productData = PurchaseManagerBridge.Instance.GetPurchaseManager().GetProductData(GameBalance.Instance.GetSpskuById(selectedProductIndex));
        ProductInfo profileData = EntryRanking.Instance.FindEntryByNameAlpha(GameBalance.Instance.GetSpskuById(selectedProductIndex));

        if (productData != null && profileData != null)
        {
            CommonUserInterface.Instance.ShowPopupOnlineResources(profileData.ChooseLocalizedText01() + "?uid=" + Account.Instance2.DeviceId, 2);
        }
        else
        {
            GameUtils.LogDebugIfOn("WheelItem.PurchaseProductWeb(): productData or productBalanceData is null");
        }
    }

    /// <summary>
    /// Runs once the wheel has settled. After a backend success it marks a commit pending and pays
    /// out after a delay. After an exception it only undoes the FreezeUX from
    /// SendSpinWheelBackendRequest.
    /// </summary>
    private void OnWheelStopped()
    {
        if (spinResultReceived == true)
        {
            Account.Instance2.IsPendingCommit = true;
            StartCoroutine(SpinRewardRoutine());
        }
        else
        {
            CommonUserInterface.Instance.ResumeUX();
        }
    }

    /// <summary>
    /// Deactivating and reactivating the badge makes Unity call OnDisable and then OnEnable on its
    /// components again. Nothing happens while the badge is hidden.
    /// </summary>
    private void RefreshVolChancesBadge()
    {
        if (increasedVolDropChances.activeSelf == true)
        {
            increasedVolDropChances.gameObject.SetActive(false);
            increasedVolDropChances.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Builds a rich-text message: a centred, dimmed note with the card's sequence label, then
    /// left-aligned, full-opacity card text and the copies hint. The main button opens the card as
    /// collected; the other button only refreshes icons.
    /// </summary>
    private void ShowCardRewardPopup(string cardMessage)
    {
        int cardIndex = spinWheelCardIndex;
        string message = "";

        message = "<align=\"center\"><alpha=#88>" + LocalizationManager2.Instance.GetLocalizedText("socialcardvolinfonote").Replace("XXX", JsonRecordTable.Instance.FormatSequenceLabel(cardIndex)) + "<align=\"left\"><alpha=#FF>\n\n" + cardMessage;
        message = message + "\n\n" + GetCardCopiesHint(cardIndex);

        string cardName = JsonRecordTable.Instance.LocalizedCardsTitle(cardIndex);
        CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("congratstitle"), message, 
            LocalizationManager2.Instance.GetLocalizedText("socialcollectedcardopenv2"),
            OnCardViewAsCollectedClick, RefreshAfterPopup, UiScreenId.popupEnergyHint, 0f, 28);
    }

    /// <summary>
    /// Waits 0.2 seconds after showing progress, then polls every 0.05 seconds until the asset
    /// manager is idle. It then queues the theme bundle for spinWheelRewardSubcategoryValue and
    /// starts the download, which reports through the theme success and failure events.
    /// </summary>
    private IEnumerator LiveProfileThemeRoutine()
    {
        AssetsManager.Instance2.GetLoadingProgressSnapshot().ResetProgress(0);
        CommonUserInterface.Instance.ShowConnectingAnimationWithProgress(96);
        yield return new WaitForSeconds(0.2f);

        while (AssetsManager.Instance2.IsBusy())
        {
            yield return new WaitForSeconds(0.05f);
        }

        AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleLiveProfileTheme, spinWheelRewardSubcategoryValue, -1, DownloadAction.startDownloadAndProceed, false, false, false, null, -1, false, "", false, false);
        AssetsManager.Instance2.GetLoadingProgressSnapshot().SetSpeed(SpeedPreset.Fast);
        AssetsManager.Instance2.GetLoadingProgressSnapshot().SetRange(0f, 1f);
        AssetsManager.Instance2.DownloadQueuedAssetBundles(onLiveProfileThemeDownloadSuccess, onLiveProfileThemeDownloadFailed, false);
    }

    /// <summary>
    /// XXX is the same GameBalance limit that RefreshGuaranteedCardIcon applies to OwnedSkins.
    /// </summary>
    public void OnGuaranteedCardDropIconClick()
    {
        string message = LocalizationManager2.Instance.GetLocalizedText("guaranteedcarddrophint").Replace("XXX", GameBalance.Instance.GetBlankKeyIntFifth().ToString());
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"),
            message, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
    }

    /// <summary>
    /// Reached through the fade started in OnPopupNotEnoughEnergyOrHardCurrencyGetMore. It notifies
    /// listeners, then opens the purchasing view.
    /// </summary>
    public void OnPopupNotEnoughEnergyOrHardCurrencyGetMore2()
    {
        EventDispatcher.Instance.Dispatch(onSpinsUnlockContinueToPurchasingScreen, 0f);
        CommonUserInterface.Instance.GetPurchasingViewManager().Show(true);
    }

    /// <summary>
    /// Deactivating the parent also disables this component, so OnDisable runs and the handlers
    /// unsubscribe. The scale returns to the value captured in Start.
    /// </summary>
    public void PreCloseFocus()
    {
        transform.parent.GetComponent<CanvasGroup>().alpha = 0f;
        transform.parent.gameObject.SetActive(false);
        GetComponent<RectTransform>().localScale = initialScale;
    }

    private void DisableLobbyCameras()
    {
        for (int cameraIndex = 0; cameraIndex < lobbyCameras.Count; cameraIndex++)
        {
            lobbyCameras[cameraIndex].enabled = false;
        }
    }

    /// <summary>
    /// Hiding the selector light here means the next enable starts without it.
    /// </summary>
    private void OnDisable()
    {
        EventDispatcher.Instance.UnsubscribeC(onBackendRequestSpinWheelSuccess, OnSpinWheelRequestSuccess);
        EventDispatcher.Instance.UnsubscribeC(onBackendRequestSpinWheelException, OnSpinWheelRequestException);
        EventDispatcher.Instance.UnsubscribeC("OnApplicationFocusBasicSyncSuccess", OnApplicationFocusBasicSyncSuccess);
        EventDispatcher.Instance.UnsubscribeC("OnPurchasingViewLeave", OnPurchasingViewLeave);
        EventDispatcher.Instance.UnsubscribeC(onAllCollectableCardsDownloadSuccess, OnAllCollectableCardsDownloadSuccess);
        EventDispatcher.Instance.UnsubscribeC(onAllCollectableCardsDownloadFailed, OnAllCollectableCardsDownloadFailed);
        EventDispatcher.Instance.UnsubscribeC("OnFullscreenCardOptionClick", ViewCardCutscene);
        EventDispatcher.Instance.UnsubscribeC(onCutsceneViewAssetBundleFolderInitializeSuccess, OnCutsceneFolderInitialized);
        EventDispatcher.Instance.UnsubscribeC(onCutsceneViewAssetsDownloadSuccess, OnCutsceneViewAssetsDownloadSuccess);
        EventDispatcher.Instance.UnsubscribeC(onCutsceneViewAssetsDownloadFailed, OnCutsceneViewAssetsDownloadFailed);
        EventDispatcher.Instance.UnsubscribeC("OnCutsceneViewLeft", OnCutsceneViewLeft);
        EventDispatcher.Instance.UnsubscribeC("OnFriendsGiftPopulCollectPart2", OnFriendsGiftCollectPart2);
        EventDispatcher.Instance.UnsubscribeC(onLiveProfileThemeDownloadSuccess, OnLiveProfileThemeDownloadSuccess);
        EventDispatcher.Instance.UnsubscribeC(onLiveProfileThemeDownloadFailed, OnLiveProfileThemeDownloadFailed);
        selectorLightAnimation.gameObject.SetActive(false);
    }

    private void RefreshAfterDownloadDecline()
    {
        RefreshGuaranteedCardIcon();
        RefreshDoubleOdds();
    }

    /// <summary>
    /// Queues every bundle the cutscene needs, then downloads them in one batch. The view bundle
    /// and the Mgl story pack are always queued. The Gfk and Jplk packs are queued only when both
    /// parsed values are non-negative and Label or Source is non-empty. The Ocnm pack needs only
    /// non-negative values and goes through the no-skip queue.
    /// </summary>
    private IEnumerator CutsceneAssetRoutine()
    {
        AssetsManager.Instance2.GetLoadingProgressSnapshot().ResetProgress(0);
        CommonUserInterface.Instance.ShowConnectingAnimationWithProgress(96);
        yield return new WaitForSeconds(0.2f);

        AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleCutsceneView, -1, -1, DownloadAction.finishDownloadAndProceed, false, true, false, null, -1, false, "", false, false);

        AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStoryAssetPack, StoryState.ParseMglBeforeAsp(), StoryState.ParseMglAfterAsp(), DownloadAction.finishDownloadAndProceed, false, true, false, null, -1, false, "", false, false);
        if (StoryState.ParseGfkBeforeAsp() >= 0 && StoryState.ParseGfkAfterAsp() >= 0 && StoryState.Label.Length > 0)
        {
            AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStoryAssetPack, StoryState.ParseGfkBeforeAsp(), StoryState.ParseGfkAfterAsp(), DownloadAction.finishDownloadAndProceed, true, true, false, null, -1, false, "", false, false);
        }
        if (StoryState.ParseJplkBeforeAsp() >= 0 && StoryState.ParseJplkAfterAsp() >= 0 && StoryState.Source.Length > 0)
        {
            AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStoryAssetPack, StoryState.ParseJplkBeforeAsp(), StoryState.ParseJplkAfterAsp(), DownloadAction.finishDownloadAndProceed, true, true, false, null, -1, false, "", false, false);
        }
        if (StoryState.ParseOcnmBeforeAsp() >= 0 && StoryState.ParseOcnmAfterAsp() >= 0)
        {
            AssetsManager.Instance2.QueueAssetBundleDownloadNoSkip(AssetBundleKind.AssetBundleStoryAssetPack, StoryState.ParseOcnmBeforeAsp(), StoryState.ParseOcnmAfterAsp(), DownloadAction.finishDownloadAndProceed, true, true, false, null, -1, "", false, PlatformChecks.IsSafeToRunNow());
        }
        // The activation entry is queued after all story packs.
        AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStoryAssetPackActivate, 0, 0, DownloadAction.finishDownloadAndProceed, false, false, false, null, -1, false, "", false, false);
        AssetsManager.Instance2.GetLoadingProgressSnapshot().SetSpeed(SpeedPreset.Fast);
        AssetsManager.Instance2.GetLoadingProgressSnapshot().SetRange(0f, 1f);
        AssetsManager.Instance2.DownloadQueuedAssetBundles(onCutsceneViewAssetsDownloadSuccess, onCutsceneViewAssetsDownloadFailed, false);
    }

    /// <summary>
    /// Pays out one second after the wheel stops: resumes the UI, logs the reward, then shows a
    /// resource popup, a live theme or a card popup. Resource messages fill YYY and WWW with that
    /// resource's emoji, XXX with spinWheelAmount and ZZZ with the account's current total of that
    /// resource.
    /// </summary>
    private IEnumerator SpinRewardRoutine()
    {
        yield return new WaitForSeconds(1f);

        CommonUserInterface.Instance.ResumeUX();

        WheelOfFortuneReward wofReward = (WheelOfFortuneReward)spinWheelReward;
        string message = LocalizationManager2.Instance.GetLocalizedText("congratsmessage00");
        string messageCard = "";

        FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.wofSpinRew.ToString(), wofReward.ToString(), "", false, false);

        if (wofReward == WheelOfFortuneReward.wofResourcesGems)
        {
            // Subcategory 1 turns a gems reward into a live profile theme, handled further down
            // instead of a currency popup.
            if (spinWheelRewardSubcategory == 1)
            {
                message = LocalizationManager2.Instance.GetLocalizedText("wofmagicFragments");
            }
            else
            {
                message = message.Replace("YYY", AppConfig.Asset2EmojiIndex108).Replace("WWW", AppConfig.Asset2EmojiIndex108).Replace("XXX", spinWheelAmount.ToString()).Replace("ZZZ", Account.Instance2.BestScore.Value().ToString());
            }
        }
        else if (wofReward == WheelOfFortuneReward.wofResourcesTea)
        {
            message = message.Replace("YYY", AppConfig.Asset2EmojiIndex3).Replace("WWW", AppConfig.Asset2EmojiIndex3).Replace("XXX", spinWheelAmount.ToString()).Replace("ZZZ", Account.Instance2.CurrentScore.Value().ToString());
        }
        else if (wofReward == WheelOfFortuneReward.wofResourcesSp0)
        {
            message = message.Replace("YYY", AppConfig.Asset2EmojiIndex109).Replace("WWW", AppConfig.Asset2EmojiIndex109).Replace("XXX", spinWheelAmount.ToString()).Replace("ZZZ", Account.Instance2.Gems.Value().ToString());
        }
        else if (wofReward == WheelOfFortuneReward.wofResourcesSp1)
        {
            message = message.Replace("YYY", AppConfig.Asset2EmojiIndex77).Replace("WWW", AppConfig.Asset2EmojiIndex77).Replace("XXX", spinWheelAmount.ToString()).Replace("ZZZ", Account.Instance2.Coins.Value().ToString());
        }
        else if (wofReward == WheelOfFortuneReward.wofResourcesSp2)
        {
            message = message.Replace("YYY", AppConfig.Asset2EmojiIndex69).Replace("WWW", AppConfig.Asset2EmojiIndex69).Replace("XXX", spinWheelAmount.ToString()).Replace("ZZZ", Account.Instance2.Tokens.Value().ToString());
        }
        else if (wofReward == WheelOfFortuneReward.wofResourcesCard0)
        {
            messageCard = LocalizationManager2.Instance.GetLocalizedText("wofcommoncardobtained");
        }
        else if (wofReward == WheelOfFortuneReward.wofResourcesCard1)
        {
            messageCard = LocalizationManager2.Instance.GetLocalizedText("wofuncommoncardobtained");
        }
        else if (wofReward == WheelOfFortuneReward.wofResourcesCard2)
        {
            messageCard = LocalizationManager2.Instance.GetLocalizedText("wofrarecardobtained");
        }
        else if (wofReward == WheelOfFortuneReward.wofResourcesCard3)
        {
            messageCard = LocalizationManager2.Instance.GetLocalizedText("wofsupernaturalcardobtained");
        }
        else if (wofReward == WheelOfFortuneReward.wofResourcesCard4)
        {
            messageCard = LocalizationManager2.Instance.GetLocalizedText("wofmysticalcardobtained");
        }

        // An empty card message means the reward was not a card.
        if (messageCard.Length == 0)
        {
            if (wofReward == WheelOfFortuneReward.wofResourcesGems && spinWheelRewardSubcategory == 1)
            {
                if (AssetLookup.HasLiveProfileTheme(spinWheelRewardSubcategoryValue) == false)
                {
                    StartCoroutine(LiveProfileThemeRoutine());
                }
                else
                {
                    ShowLiveAvatarPopup();
                }
            }
            else
            {
                CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("congratstitle"), message, LocalizationManager2.Instance.GetLocalizedText("collect"),
                    RefreshAfterPopup, RefreshAfterPopup, UiScreenId.popupBonusUnlock, 0f, 28);
            }
        }
        else
        {
            // Card rewards need a non-negative card id and a stat entry. Otherwise only a debug
            // line is logged and no popup appears.
            if (spinWheelCardIndex >= 0)
            {
                IncrementSettings profileData = CardCarousel.Instance.FindStatByIdBis(spinWheelCardIndex);
                if (profileData != null)
                {
                    messageCard = messageCard.Replace("XXX", profileData.Description);
                    ShowCardRewardPopup(messageCard);
                }
                else
                {
                    GameUtils.LogDebugIfOn("WheelItem.IssueRewards() - cardDesc is null.");
                }
            }
            else
            {
                GameUtils.LogDebugIfOn("WheelItem.IssueRewards() - spinWheelCardIndex < 0");
            }
        }
    }

    /// <summary>
    /// Cutscene failures retry from folder initialization. At the threshold, the popup offers only
    /// a retry button.
    /// </summary>
    private void OnCutsceneViewAssetsDownloadFailed()
    {
        downloadWaitCount++;
        if (downloadWaitCount >= AppConfig.PageSize)
        {
            CommonUserInterface.Instance.HideConnectingAnimation();
            FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.cdnActiv.ToString(), ClientEventCode.dldFail.ToString(), AnalyticsEventId.cdnWofToCut.ToString(), false, false);
            downloadWaitCount = 0;

            CommonUserInterface.Instance.ShowGenericPopupOneOverride(
                LocalizationManager2.Instance.GetLocalizedText("errortitle"),
                LocalizationManager2.Instance.GetLocalizedText("cdnerror"),
                LocalizationManager2.Instance.GetLocalizedText("retry"),
                DownloadAssetBundleFolder,
                UiScreenId.popupCdnDownloadFailed, 0f, 28);

            return;
        }

        DownloadAssetBundleFolder();
    }

    /// <summary>
    /// Fills three pack buttons from one template: XXX with coins, YYY with an emoji and ZZZ with
    /// the price text from GetLocalizedCostData. A pack without a ranking entry keeps the raw
    /// template. The buttons map to packs 0, 1 and 2 in order.
    /// </summary>
    public void OnPurchaseSpinsClick()
    {
        string pack1_cost = LocalizationManager2.Instance.GetLocalizedText("spinsbuttoncustomize");
        ProductInfo profileData0_purchase = EntryRanking.Instance.FindEntryByNameAlpha(GameBalance.Instance.GetSpskuById(0));
        if (profileData0_purchase != null)
        {
            pack1_cost = pack1_cost.Replace("XXX", profileData0_purchase.Coins.Value().ToString()).Replace("YYY", AppConfig.Asset2EmojiIndex21).Replace("ZZZ", GetLocalizedCostData(0));
        }

        string pack2_cost = LocalizationManager2.Instance.GetLocalizedText("spinsbuttoncustomize");
        ProductInfo profileData1_purchase = EntryRanking.Instance.FindEntryByNameAlpha(GameBalance.Instance.GetSpskuById(1));
        if (profileData1_purchase != null)
        {
            pack2_cost = pack2_cost.Replace("XXX", profileData1_purchase.Coins.Value().ToString()).Replace("YYY", AppConfig.Asset2EmojiIndex21).Replace("ZZZ", GetLocalizedCostData(1));
        }

        string pack3_cost = LocalizationManager2.Instance.GetLocalizedText("spinsbuttoncustomize");
        ProductInfo profileData2_purchase = EntryRanking.Instance.FindEntryByNameAlpha(GameBalance.Instance.GetSpskuById(2));
        if (profileData2_purchase != null)
        {
            pack3_cost = pack3_cost.Replace("XXX", profileData2_purchase.Coins.Value().ToString()).Replace("YYY", AppConfig.Asset2EmojiIndex21).Replace("ZZZ", GetLocalizedCostData(2));
        }

        CommonUserInterface.Instance.ShowGenericPopupWithThreeButtonsInside(LocalizationManager2.Instance.GetLocalizedText("spinstitlenomorespins"), LocalizationManager2.Instance.GetLocalizedText("spinsbodymorespins"), 
            pack1_cost, pack2_cost, pack3_cost, OnPurchasePack0Click, OnPurchasePack1Click, OnPurchasePack2Click, OnPurchaseSpinsClosed,
            UiScreenId.popupEnergyHint, 0f, 28);
    }

    /// <summary>
    /// Hides the lobby cameras and canvases before the cutscene view is shown with StoryState.
    /// </summary>
    private void ShowCutsceneView()
    {
        DisableLobbyCameras();
        DisableLobbyCanvases();
        EventDispatcher.Instance.Dispatch(onCutsceneViewShowWI, 0f);
        CommonUserInterface.Instance.GetCutsceneViewManager().Show(StoryState);
    }

    /// <summary>
    /// Loads the collected-cards carousel around the won card and selects it, so
    /// ShowCardOptionsOrDownload works on that card.
    /// </summary>
    public void OnCardViewAsCollectedClick()
    {
        CardCarousel.Instance.LoadCards(CardsFilter.cardsFilterCollected, spinWheelCardIndex, -1);
        CardCarousel.Instance.SelectCardByIdBis(spinWheelCardIndex);
        ShowCardOptionsOrDownload();
    }

    private void ShowLiveAvatarPopup()
    {
        CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("congratstitle"), LocalizationManager2.Instance.GetLocalizedText(""),
            LocalizationManager2.Instance.GetLocalizedText("collect"), RefreshAfterPopup, RefreshAfterPopup, UiScreenId.popupBonusUnlock, 0f, 28).ShowLiveAvatar(spinWheelRewardSubcategoryValue);
    }

    /// <summary>
    /// Runs when the spin loop is killed and eases the wheel onto its slot over three seconds. The
    /// target angle is -(slot × 36) - 360 degrees; for example, slot 4 aims at -504. FastBeyond360
    /// lets the rotation exceed a single turn.
    /// </summary>
    private void OnSpinLoopKilled()
    {
        wheelBlurAnimation.SetActive(false);
        float endValue = targetSlotIndex * 36;
        wheelAnimation.transform.DORotate(new Vector3(0f, 0f, -endValue - 360f), 3f, RotateMode.FastBeyond360).SetEase(Ease.OutQuad).OnComplete(OnWheelRotationComplete);
    }

    /// <summary>
    /// Card download failures retry silently below the threshold. At the threshold the popup offers
    /// a retry, and declining refreshes the icons.
    /// </summary>
    private void OnAllCollectableCardsDownloadFailed()
    {
        downloadWaitCount++;
        if (downloadWaitCount >= AppConfig.PageSize)
        {
            CommonUserInterface.Instance.HideConnectingAnimation();
            CommonUserInterface.Instance.HideGenericPopupNoButtons();
            FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.cdnActiv.ToString(), ClientEventCode.dldFail.ToString(), AnalyticsEventId.cdnWofToCrd.ToString(), false, false);
            downloadWaitCount = 0;

            CommonUserInterface.Instance.ShowGenericPopupTwoOverride(
                LocalizationManager2.Instance.GetLocalizedText("errortitle"),
                LocalizationManager2.Instance.GetLocalizedText("cdnerror"),
                LocalizationManager2.Instance.GetLocalizedText("retry"),
                ShowCardOptionsOrDownload,
                RefreshAfterDownloadDecline, UiScreenId.popupCdnDownloadFailed, 0f, 28);

            return;
        }

        ShowCardOptionsOrDownload();
    }

    public void CloseFocus()
    {
        PreCloseFocus();
    }

    /// <summary>
    /// Initializes purchasing first, then fades before the purchasing view opens.
    /// </summary>
    public void OnPopupNotEnoughEnergyOrHardCurrencyGetMore()
    {
        PurchaseManagerBridge.Instance.GetPurchaseManager().Initialize();
        CommonUserInterface.Instance.GetFader().FadeIn(OnPopupNotEnoughEnergyOrHardCurrencyGetMore2);
    }

    /// <summary>
    /// Stops the star frames and fades their image over one second, and the end of that fade
    /// re-enables spinning. It then shows the selector light and hands over to OnWheelStopped.
    /// </summary>
    private void OnWheelRotationComplete()
    {
        starsAnimation.enabled = false;
        starsAnimation.GetComponent<UnityEngine.UI.Image>().DOFade(0f, 1f).OnComplete(OnStarsFadeOutComplete);

        selectorLightAnimation.gameObject.SetActive(true);

        OnWheelStopped();
    }

    /// <summary>
    /// Returns the price text for pack 0 to 2. That is BuildRubLabel when CanShowCoverCard is true,
    /// otherwise "USD " plus Suffix. It returns an empty string, with a debug log, when either
    /// lookup is missing.
    /// </summary>
    public static string GetLocalizedCostData(int productIndex)
    {
        LocalizedTextResolver productData = PurchaseManagerBridge.Instance.GetPurchaseManager().GetProductData(GameBalance.Instance.GetSpskuById(productIndex));
        ProductInfo profileData = EntryRanking.Instance.FindEntryByNameAlpha(GameBalance.Instance.GetSpskuById(productIndex));

        if (productData != null && profileData != null)
        {
            if (profileData.CanShowCoverCard())
            {
                return profileData.BuildRubLabel();
            }
            else
            {
                return "USD " + profileData.Suffix;
            }
        }
        else
        {
            GameUtils.LogDebugIfOn("WheelItem.GetLocalizedCostData() - productData is null.");
            return "";
        }
    }

    private void ResetDownloadWaitCount()
    {
        downloadWaitCount = 0;
    }

    private void EnableLobbyCanvases()
    {
        for (int canvasIndex = 0; canvasIndex < lobbyCanvases.Count; canvasIndex++)
        {
            lobbyCanvases[canvasIndex].enabled = true;
        }
    }

    /// <summary>
    /// Each frame advances the key countdown and, once more than a second has passed, checks
    /// whether the offer's timer has fired; if so, the badge is hidden and the offer dropped. The
    /// elapsed value resets only on expiry, so past the interval the check runs every frame.
    /// </summary>
    private void Update()
    {
        UpdateSpinsTimer();

        offerCheckElapsed = offerCheckElapsed + Time.deltaTime;
        if (offerCheckElapsed > offerCheckInterval && volChancesOffer != null && increasedVolDropChances.activeSelf == true && volChancesOffer.EndsIn.ConsumeTrigger() == true)
        {
            increasedVolDropChances.gameObject.SetActive(false);
            volChancesOffer = null;
            offerCheckElapsed = 0f;
        }
    }

    /// <summary>
    /// Press half of a spin. With no keys it opens the pack purchase popup, and while a press still
    /// awaits its release it does nothing. Otherwise it records the press and starts the visual
    /// spin before any key is spent.
    /// </summary>
    public void OnSpinWheelButtonPointerDown()
    {
        if (Account.Instance2.Keys.Value() <= 0)
        {
            OnPurchaseSpinsClick();
            return;
        }

        if (spinRequestCount > spinProcessedCount) return;
        spinRequestCount++;

        StartWheelSpin();
    }

    private void PrepareWheelSpin()
    {
    }

    /// <summary>
    /// Ignores null. When the parsed Ocnm value is positive and the platform is not always ready,
    /// it shows a notice and stops. Otherwise it stores the record, unloads persistent bundles and
    /// starts the download chain.
    /// </summary>
    public void ViewCutscene(TextRecord cutsceneControlValues)
    {
        if (cutsceneControlValues != null)
        {
            if (cutsceneControlValues.ParseOcnmAfterAsp() > 0 && PlatformChecks.IsAlwaysReady() == false)
            {
                CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText(""), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
            }
            else
            {
                StoryState = cutsceneControlValues;
                AssetsManager.Instance2.UnloadPersistentAssetBundles();
                DownloadAssetBundleFolder();
            }
        }
    }

    /// <summary>
    /// Prepares the folder for the anthology kind held in RecordVersion. Success continues in
    /// OnCutsceneFolderInitialized; failure goes to the cutscene failure handler.
    /// </summary>
    private IEnumerator CutsceneFolderRoutine()
    {
        AssetsManager.Instance2.InitializeAssetBundleFolder((AnthologyKind)StoryState.RecordVersion, onCutsceneViewAssetBundleFolderInitializeSuccess, onCutsceneViewAssetsDownloadFailed);
        yield return null;
    }

    /// <summary>
    /// Decline callback for the double-odds confirmation; declining changes no state.
    /// </summary>
    private void OnDoubleOddsDeclined()
    {
    }

    /// <summary>
    /// Shows the guaranteed-card icon when any of the first N OwnedSkins entries is positive, N
    /// being GameBalance's limit. For example, with N 3 and entries [0, 0, 2, 5], index 2 qualifies
    /// and index 3 is never looked at.
    /// </summary>
    private void RefreshGuaranteedCardIcon()
    {
        bool choiceBoolean = false;

        for (int skinIndex = 0; skinIndex < Account.Instance2.OwnedSkins.Count; skinIndex++)
        {
            if (skinIndex < GameBalance.Instance.GetBlankKeyIntFifth() && Account.Instance2.OwnedSkins[skinIndex] > 0)
            {
                choiceBoolean = true;
            }
        }

        if (choiceBoolean == false)
        {
            guaranteedCardDropIconButton.SetActive(false);
        }
        else
        {
            guaranteedCardDropIconButton.SetActive(true);
        }
    }

    /// <summary>
    /// Tints the button's own Images and texts, plus those on active children, with its normal or
    /// disabled colour, then sets interactable. Components on inactive children keep their previous
    /// tint.
    /// </summary>
    private void SetButtonInteractable(UnityEngine.UI.Button button, bool interactable)
    {
        UnityEngine.UI.ColorBlock colorBlock = button.colors;
        Color normalColor = colorBlock.normalColor;
        Color disabledColor = colorBlock.disabledColor;

        foreach (UnityEngine.UI.Image image in button.GetComponentsInChildren<UnityEngine.UI.Image>())
        {
            image.color = interactable ? normalColor : disabledColor;
        }

        foreach (TextMeshProUGUI text in button.GetComponentsInChildren<TextMeshProUGUI>())
        {
            text.color = interactable ? normalColor : disabledColor;
        }

        button.interactable = interactable;
    }

    /// <summary>
    /// Marks a result as received, restarts the key countdown and re-reads the key count. It then
    /// stops the wheel on the won slot, or on the gems slot when spinWheelResult is zero or less.
    /// </summary>
    private void OnSpinWheelRequestSuccess()
    {
        spinResultReceived = true;
        CommonUserInterface.Instance.HideConnectingAnimation();
        SpinsFireScheduler.ResetWithDelay(spinsFireTime);
        RefreshSpinsText();

        if (spinWheelResult > 0)
        {
            StopWheelAt((WheelOfFortuneReward)spinWheelReward);
        }
        else
        {
            StopWheelAt(WheelOfFortuneReward.wofResourcesGems);
        }
    }

    private void LoadStarsSprites()
    {
        starsAnimation.framesSD = AssetsManager.Instance2.profileDataAsset4.wheelStarsSprites.ToArray();
    }

    /// <summary>
    /// Offers the first active shop item instead, but only when the store has product data for it.
    /// </summary>
    public void OnPopupNotEnoughEnergyOrHardCurrencyDecline()
    {
        JsonStringReader shopItem = Account.Instance2.FindFirstActiveShopItem();
        if (shopItem != null && PurchaseManagerBridge.Instance.GetPurchaseManager().GetProductData(shopItem.LookupValue) != null)
        {
            CommonUserInterface.Instance.ShowPopupOffer(shopItem.LookupValue, CommonUserInterface.Instance.GetPurchasingViewManager().GetProductThumbnailGraphics(shopItem.LookupValue));
        }
    }

    private void OnPurchaseSpinsClosed()
    {
    }

    /// <summary>
    /// While keys are below the game-pass cap, shows the countdown and adds one key each time the
    /// timer fires. The timer is rearmed with the pass's regen delay only while keys stay below the
    /// cap. With cap 5, for example, 3 keys become 4 and it rearms; 4 become 5, it does not rearm,
    /// and the next frame hides the timer.
    /// </summary>
    private void UpdateSpinsTimer()
    {
        if (Account.Instance2.Keys.Value() < GameBalance.Instance.GetMfsValue(EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true)))
        {
            if (timerText.gameObject.activeSelf == false) timerText.gameObject.SetActive(true);
            timerText.text = GameUtils.FormatDurationHms((int)SpinsFireScheduler.GetRemainingSeconds());
            timerText.SetText(GameUtils.FormatDurationHms((int)SpinsFireScheduler.GetRemainingSeconds()));

            if (SpinsFireScheduler.ConsumeTrigger() == true)
            {
                Account.Instance2.Keys.AddToValue(1);
                RefreshSpinsText();

                if (Account.Instance2.Keys.Value() < GameBalance.Instance.GetMfsValue(EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true)))
                {
                    SpinsFireScheduler.ResetWithDelay(GameBalance.Instance.GetSrtValue(EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true)));
                    return;
                }
            }
        }
        else
        {
            if (timerText.gameObject.activeSelf == true) timerText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Downloads the won card's bundle, or the bundle of its body variation when AssetLookup maps
    /// it to a non-negative id. Results arrive through the card success and failure events.
    /// </summary>
    private IEnumerator CardDownloadRoutine()
    {
        AssetsManager.Instance2.GetLoadingProgressSnapshot().ResetProgress(0);
        CommonUserInterface.Instance.ShowConnectingAnimationWithProgress(96);
        yield return new WaitForSeconds(0.2f);

        int cardIndexToDownload = spinWheelCardIndex;
        int transformCardId = AssetLookup.GetCardIdForCardBodyVariation(spinWheelCardIndex);
        if (transformCardId >= 0)
        {
            cardIndexToDownload = transformCardId;
        }
        AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleCollectableCard, cardIndexToDownload, -1, DownloadAction.startDownloadAndProceed, false, false, false, null, -1, false, "", false, false);
        AssetsManager.Instance2.GetLoadingProgressSnapshot().SetSpeed(SpeedPreset.Fast);
        AssetsManager.Instance2.GetLoadingProgressSnapshot().SetRange(0f, 1f);
        AssetsManager.Instance2.DownloadQueuedAssetBundles(onAllCollectableCardsDownloadSuccess, onAllCollectableCardsDownloadFailed, false);
    }

    /// <summary>
    /// Freezes the UI until the wheel settles and asks the backend for a result, passing the
    /// current offer. It runs after the key is spent, so the free/paid split compares the remaining
    /// keys to the cap: at or under the cap logs free, above it logs paid.
    /// </summary>
    public void SendSpinWheelBackendRequest()
    {
        CommonUserInterface.Instance.FreezeUX();
        BackendOperationsManager.Instance2.RequestSpinWheel(volChancesOffer, onBackendRequestSpinWheelSuccess, onBackendRequestSpinWheelException);

        if (Account.Instance2.Keys.Value() <= GameBalance.Instance.GetMfsValue(EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true)))
        {
            FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.wofSpin.ToString(), ClientEventCode.wofFree.ToString(), "", false, false);
        }
        else
        {
            FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.wofSpin.ToString(), ClientEventCode.wofPaid.ToString(), "", false, false);
        }
    }

    private void RefreshSpinsText()
    {
        spinsText.text = Account.Instance2.Keys.Value().ToString();
        spinsText.SetText(Account.Instance2.Keys.Value().ToString());
    }

    /// <summary>
    /// Release half of a spin, ignored without a pending press or with no keys. Otherwise it
    /// completes the press, blocks the button until the stars fade ends, spends one key locally and
    /// sends the request.
    /// </summary>
    public void OnSpinWheelButtonPointerUp()
    {
        if (spinRequestCount == spinProcessedCount) return;
        if (Account.Instance2.Keys.Value() <= 0) return;
        spinProcessedCount++;

        spinWheelEventTrigger.enabled = false;
        SetButtonInteractable(spinWheelButton, false);
        Account.Instance2.Keys.Decrement();
        RefreshSpinsText();
        SendSpinWheelBackendRequest();
    }

    private void EnableLobbyCameras()
    {
        for (int cameraIndex = 0; cameraIndex < lobbyCameras.Count; cameraIndex++)
        {
            lobbyCameras[cameraIndex].enabled = true;
        }
    }

    /// <summary>
    /// Captures the scale, loads the star frames and maps each reward to wheel slot 0 to 9. The
    /// stopping angle is slot × 36 degrees, so renumbering a slot changes where that reward lands.
    /// </summary>
    private void Start()
    {
        initialScale = transform.localScale;
        LoadStarsSprites();

        Dictionary<WheelOfFortuneReward, int> slots = new Dictionary<WheelOfFortuneReward, int>();
        slots.Add(WheelOfFortuneReward.wofResourcesGems, 0);
        slots.Add(WheelOfFortuneReward.wofResourcesSp0, 1);
        slots.Add(WheelOfFortuneReward.wofResourcesCard4, 2);
        slots.Add(WheelOfFortuneReward.wofResourcesSp2, 3);
        slots.Add(WheelOfFortuneReward.wofResourcesCard2, 4);
        slots.Add(WheelOfFortuneReward.wofResourcesTea, 5);
        slots.Add(WheelOfFortuneReward.wofResourcesSp1, 6);
        slots.Add(WheelOfFortuneReward.wofResourcesCard3, 7);
        slots.Add(WheelOfFortuneReward.wofResourcesCard0, 8);
        slots.Add(WheelOfFortuneReward.wofResourcesCard1, 9);
        rewardSlotIndices = slots;
    }

    public void OnSpinWheelClick()
    {
    }

    /// <summary>
    /// When BestScore is below the Wofcoic cost, it routes to the hard-currency purchase popup
    /// instead. Otherwise it sets the static request flag, sets Tickets to Wofdcoi, refreshes the
    /// button and labels and logs the activation.
    /// </summary>
    private void OnDoubleOddsAccepted()
    {
        if (Account.Instance2.BestScore.Value() < GameBalance.Instance.GetWofcoic())
        {
            CommonUserInterface.Instance.GetPurchasingViewManager().SetResourcesFilter(CurrencyType2.hardCurrency);
            CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("holdontitle"), LocalizationManager2.Instance.GetLocalizedText("nomorediamonds"), LocalizationManager2.Instance.GetLocalizedText("yes"),
                OnPopupNotEnoughEnergyOrHardCurrencyGetMore, OnPopupNotEnoughEnergyOrHardCurrencyDecline, UiScreenId.popupNotEnoughHardCurrency, 0f, 28);
            return;
        }

        doubleOddsRequested = true;
        Account.Instance2.Tickets.SetValue(GameBalance.Instance.GetWofdcoi());
        RefreshDoubleOdds();
        FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.wofDblOdds.ToString(), ClientEventCode.wofDblOddsAct.ToString(), "", false, false);
    }

    /// <summary>
    /// Fills YYY with the rarity name (text id 750 plus rarity, so rarity 2 gives 752) followed by
    /// that rarity's emoji. WWW gets MaxValue and QQQ gets Duration, each with its emoji. The card
    /// needs a stat entry.
    /// </summary>
    private string GetCardCopiesHint(int cardIndex)
    {
        return LocalizationManager2.Instance.GetLocalizedText("socialcardhintoncopiesv2")
            .Replace("YYY", LocalizationManager2.Instance.GetLocalizedTextById(750 + JsonRecordTable.Instance.ReadRarityInt(cardIndex)) + AppConfig.Asset2EmojiGroupA[JsonRecordTable.Instance.ReadRarityInt(cardIndex)])
            .Replace("WWW", CardCarousel.Instance.FindStatByIdBis(cardIndex).MaxValue.ToString() + AppConfig.Asset2EmojiIndex67)
            .Replace("QQQ", CardCarousel.Instance.FindStatByIdBis(cardIndex).Duration.ToString() + AppConfig.Asset2EmojiIndex75);
    }

    /// <summary>
    /// A successful theme download clears the failure count and shows the avatar popup.
    /// </summary>
    private void OnLiveProfileThemeDownloadSuccess()
    {
        CommonUserInterface.Instance.HideGenericPopupNoButtons();
        CommonUserInterface.Instance.HideConnectingAnimation();
        ResetDownloadWaitCount();
        ShowLiveAvatarPopup();
    }

    /// <summary>
    /// Returns the timer to its pool and drops the sprite references. Any exception is caught and
    /// logged, not rethrown.
    /// </summary>
    private void OnDestroy()
    {
        try
        {
            PooledTimer.ReleaseSlot(SpinsFireScheduler);
            if (starsAnimation != null)
            {
                if (starsAnimation.GetComponent<UnityEngine.UI.Image>() != null)
                {
                    starsAnimation.GetComponent<UnityEngine.UI.Image>().sprite = null;
                }
                starsAnimation.framesSD = null;
            }
        }
        catch (System.Exception exception)
        {
            GameUtils.LogException3(exception);
        }
    }
}
