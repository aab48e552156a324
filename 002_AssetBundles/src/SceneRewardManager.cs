/*
 * Shows the end-of-chapter reward screen. OnEnable commits the story save and decides whether this
 * is a first clear (milestone, anthology finish or regular chapter) or a replay, then grants and
 * animates gems and stat counters, applies saved environment layers and queues the backend saves.
 * The double reward runs as a chain of dispatched events: button, popup, rewarded ad, backend
 * reward request, then a collect popup that animates the extra gems. Continue asks the backend to
 * check for updates. On success it either sends a standalone snapshot save and waits for its done
 * event, or goes straight to loading default bundles and restarting after a fade. Every
 * subscription made in OnEnable is undone in OnDisable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using System.Collections;
using TMPro;
using UnityEngine.UI;

public class SceneRewardManager : MonoBehaviour {
	/// <summary>
	/// Read only when the collect popup opens; nothing in this class writes it, so it must hold the
	/// reward before onBackendGetIncentRewardAdSuccess is dispatched.
	/// </summary>
	public static int incentAdResultAmount = 0;
	/// <summary>
	/// These event names are passed to backend and ad calls, which dispatch them back; OnEnable
	/// subscribes a handler to each one.
	/// </summary>
	public const string onBackendGetIncentRewardAdSuccess = "OnBackendGetIncentRewardAdSuccess";
	public const string onBackendGetIncentRewardAdException = "OnBackendGetIncentRewardAdException";
	public static string onRewardScreenAdsProviderAdSuccess = "OnRewardScreenAdsProviderAdSuccess";
	public static string onRewardScreenAdsProviderAdFailed = "OnRewardScreenAdsProviderAdFailed";
	public const string onRequestCheckForUpdatesSuccess = "OnRequestCheckForUpdatesSuccess";
	public const string onRequestCheckForUpdatesException = "OnRequestCheckForUpdatesException";
	/// <summary>
	/// Passed as both the success and the failure event of the standalone snapshot save, so the
	/// bundle load goes ahead whichever way the save ends.
	/// </summary>
	public const string onRequestSaveChapterSnapshotsDone = "OnRequestSaveChapterSnapshotsDone";

	/// <summary>
	/// Must be set before the screen is enabled; OnEnable skips all reward logic when it is null,
	/// and OnDisable clears it so each showing needs a fresh header.
	/// </summary>
	public static AssetStoryHeader storyHeader = null;

	/// <summary>
	/// Totals of the seven story stats, indexed like the textStatN fields; ShowStatResult subtracts
	/// this chapter's increment from them to find where each counter starts.
	/// </summary>
	public static int[] stats = new int[7];

	public CanvasGroup canvasGroupUI2;
	public CanvasGroup canvasGroupUI3;

	public GameObject stat0icon;
    public GameObject stat1icon; 
    public GameObject stat2icon; 
    public GameObject stat3icon; 
    public GameObject stat4icon; 
    public GameObject stat5icon; 
    public GameObject stat6icon;
    public float statAnimationDelay = 1f;
    public TextMeshProUGUI textStat0Amount; 
    public TextMeshProUGUI textStat1Amount; 
    public TextMeshProUGUI textStat2Amount; 
    public TextMeshProUGUI textStat3Amount; 
    public TextMeshProUGUI textStat4Amount; 
    public TextMeshProUGUI textStat5Amount;
    public TextMeshProUGUI textStat6Amount;
    public TextMeshProUGUI textHardCurrencyAmount;
    public TextMeshProUGUI textStat0Increment; 
    public TextMeshProUGUI textStat1Increment; 
    public TextMeshProUGUI textStat2Increment; 
    public TextMeshProUGUI textStat3Increment; 
    public TextMeshProUGUI textStat4Increment; 
    public TextMeshProUGUI textStat5Increment;
    public TextMeshProUGUI textStat6Increment;
    public TextMeshProUGUI textHardCurrencyIncrement;
    public TextMeshProUGUI textStat0;
    public TextMeshProUGUI textStat1;
    public TextMeshProUGUI textStat2;
    public TextMeshProUGUI textStat3;
    public TextMeshProUGUI textStat4;
    public TextMeshProUGUI textStat5;
    public TextMeshProUGUI textStat6;
    public TextMeshProUGUI textHardCurrency;

	/// <summary>
	/// Matched by GameObject name in ShowHideLayer against the marker names stored in the anthology
	/// and story saves.
	/// </summary>
	public List<StoryEnvironmentLayerManager> environmentLayers = new List<StoryEnvironmentLayerManager>();

	public ImageEffectsSelector imageEffectsUI2;
	public AnimationCanvasGroupAlphaPreset candleEffectAlpha;
	/// <summary>
	/// End value of the opening bloom tween and the base of the candle flicker in Update, which
	/// adds up to 1.5 times the candle alpha: with alpha 0.4 the bloom is 1.5 + 0.6 = 2.1.
	/// </summary>
	public float maxBloomIntensity = 1.5f;

	public Button doubleRewardButton = null;
	public GameObject doubleRewardTimerBlock = null;
	public TextMeshProUGUI textDoubleRewardTimer = null;
	public TextMeshProUGUI textDoubleReward = null;

	public GameObject doubleRewardTutorial = null;

    /// <summary>
    /// Holds only the bloom tween; the two canvas fades are stopped separately by DOKill in
    /// OnDestroy.
    /// </summary>
    List<Tweener> tweenerReferences = new List<Tweener>();

    /// <summary>
    /// Used for both canvas fades and for the fader fade-out; 0 makes them instant.
    /// </summary>
    public float initialFadeTime = 0f;

    /// <summary>
    /// Taken lazily from Awake or OnEnable and given back in OnDestroy; it times the double-reward
    /// cooldown.
    /// </summary>
    private PooledTimer incentAdCountdown;

    private bool bloomFadeInComplete = false;

    /// <summary>
    /// Set in OnEnable and cleared the first time the update check succeeds, so a later success
    /// skips the standalone snapshot save and goes straight to the bundles.
    /// </summary>
    private bool firewallStaged = false;

    private bool milestoneChapter = false;

    private bool anthologyFinished = false;

    /// <summary>
    /// True when the chapter had already been rewarded; EnableHardCurrencyIncrement uses it to pick
    /// the base amount.
    /// </summary>
    private bool chapterReplayed = false;

    private void CleanTweenerReferences() {
		for (int i = 0; i < tweenerReferences.Count; i++) {
			tweenerReferences[i].Kill();
		}
		tweenerReferences.Clear();
	}

	/// <summary>
	/// Prompts only when neither backend nor asset loading is busy; otherwise the event is dropped.
	/// Both popup buttons restart the app.
	/// </summary>
	private void OnResolutionChanged() {
		if (!App42Manager.Instance.IsBusy() && !AssetsManager.Instance2.IsBusy()) {
			CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("needtorestartgeneric"), LocalizationManager2.Instance.GetLocalizedText("ok"), RestartAfterResolutionChange, RestartAfterResolutionChange, UiScreenId.popupSignInSuccess, 0.2f, 28);
			AudioManager.SharedInstance.ResetAudioSettings();
		}
	}

	/// <summary>
	/// Starts both canvases transparent with the bloom at zero, so StartFadeIn tweens up from 0.
	/// </summary>
	void Awake() {
		EnsureIncentAdCountdown();
		canvasGroupUI2.alpha = 0f;
		canvasGroupUI3.alpha = 0f;
		imageEffectsUI2.GetBloomEffect().bloomIntensity = 0f;
		ImageFrameAnimation.SetAnimationSystemVersionOverride(-1);
    }

	public void OnDoubleRewardsClick() {
		CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("doublereward"), LocalizationManager2.Instance.GetLocalizedText("doublerewardbody"), LocalizationManager2.Instance.GetLocalizedText("watchvideo"), OnDoubleRewardsShowVideoAdClick, UiScreenId.popupWatchAdDoubleReward, 0f, 28);
	}

	/// <summary>
	/// Saves the account before the ad and turns off the back button while it runs. With no ad
	/// ready, the failure event is dispatched after 0.1s, so OnRewardScreenAdFailed handles both
	/// paths and turns the button back on.
	/// </summary>
	private void OnDoubleRewardsShowVideoAdClick() {
		Account.Instance2.SaveAll();
		SystemBackButtonManager.SetActiveGlobal(false);
		if (AdsManagerLP.Instance.IsReadyRewarded()) {
			AdsManagerLP.Instance.ShowAdRewarded(onRewardScreenAdsProviderAdSuccess, onRewardScreenAdsProviderAdFailed, onRewardScreenAdsProviderAdFailed);
		}
		else {
			EventDispatcher.Instance.Dispatch(onRewardScreenAdsProviderAdFailed, 0.1f);
		}
	}

    /// <summary>
    /// The retry button calls OnContinueClick again, so the whole update check repeats.
    /// </summary>
    private void OnRequestCheckForUpdatesException() {
		CommonUserInterface.Instance.HideConnectingAnimation();
		CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("app42error") + " (" + Account.Instance2.DeviceId + ")", LocalizationManager2.Instance.GetLocalizedText("retry"), OnContinueClick, UiScreenId.popupBackendError, 0f, 28);
	}

	/// <summary>
	/// Every layer with a matching name is shown or hidden, not only the first; an unknown name is
	/// only logged.
	/// </summary>
	private void ShowHideLayer(string layerName, float alphaIn, float alphaRed, float blurStrength, bool showLayer = true) {
		bool layerFound = false;
		for (int i = 0; i < environmentLayers.Count; i++) {
			if (environmentLayers[i].gameObject.name.Equals(layerName)) {
				layerFound = true;
				if (showLayer) {
					environmentLayers[i].Show(alphaIn, alphaRed, blurStrength, null, false);
				}
				else {
					environmentLayers[i].Hide(alphaIn, alphaRed, blurStrength);
				}
			}
		}
		if (!layerFound) GameUtils.LogDebugIfOn("Error. ShowHideLayer(), environmentLayer " + layerName + " not found.");
	}

	void SetBloomIntensity(float value) {
		imageEffectsUI2.GetBloomEffect().bloomIntensity = value;
	}

	private float GetBloomIntensity() {
		return imageEffectsUI2.GetBloomEffect().bloomIntensity;
	}

	/// <summary>
	/// Runs when the ad provider reports success, and again from the retry popup after a backend
	/// error, in which case no second ad is shown.
	/// </summary>
	void RequestIncentAdReward() {
		CommonUserInterface.Instance.ShowConnectingAnimation(96);
		BackendOperationsManager.Instance2.RequestGetIncentAdReward(1, 1, onBackendGetIncentRewardAdSuccess, onBackendGetIncentRewardAdException);
	}

	void OnDestroy() {
		PooledTimer.ReleaseSlot(incentAdCountdown);
		incentAdCountdown = null;
		CleanTweenerReferences();
		canvasGroupUI2.DOKill();
		canvasGroupUI3.DOKill();
	}

	/// <summary>
	/// Recomputes the gems for the increment label once the ad reward is collected. Example: a
	/// first clear whose GetHcfcValue is 10 plus an ad increment of 20 shows +30. The total is read
	/// back from the account rather than added to here.
	/// </summary>
	private void EnableHardCurrencyIncrement() {
		int incrCurrency = 0;
		if (!chapterReplayed) {
			incrCurrency = GameBalance.Instance.GetHcfcValue(EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true)) + GetIncentAdMultipliersIncrement();
		}
		else {
			incrCurrency = GameBalance.Instance.GetBlankKeyIntFourth() + GetIncentAdMultipliersIncrement();
		}
		textHardCurrencyIncrement.GetComponent<AnimationTextIncrement>().Set(incrCurrency, 0.5f, 0f);
		textHardCurrencyAmount.GetComponent<AnimationTextIncrement>().Set(Account.Instance2.BestScore.Value(), 0.5f, 0f);
	}

	/// <summary>
	/// Both popup buttons run EnableHardCurrencyIncrement. Hiding the button allows one ad reward
	/// per showing of the screen.
	/// </summary>
	private void IncentAdRewardedSuccessCallback() {
		SystemBackButtonManager.SetActiveGlobal(true);
		CommonUserInterface.Instance.HideConnectingAnimation();
		CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("rewardtitle"), LocalizationManager2.Instance.GetLocalizedText("incentadthanks"), LocalizationManager2.Instance.GetLocalizedText("collect"), EnableHardCurrencyIncrement, EnableHardCurrencyIncrement, UiScreenId.popupIncentAd1Success, 0f, 28).ShowDiamonds(incentAdResultAmount);
		doubleRewardButton.gameObject.SetActive(false);
	}

	public void OnContinueClick() {
		CommonUserInterface.Instance.ShowConnectingAnimation(96);
		BackendOperationsManager.Instance2.RequestCheckForUpdates(onRequestCheckForUpdatesSuccess, onRequestCheckForUpdatesException);
	}

	private void StartFadeIn() {
		// Tweens the bloom from its current value (0 after Awake) to maxBloomIntensity in 0.35s;
		// the completion callback lets Update take over with the flicker.
		Tweener newTween = DOTween.To(() => GetBloomIntensity(), x => SetBloomIntensity(x), maxBloomIntensity, 0.35f).SetEase(Ease.InQuad).OnComplete(OnBloomFadeInComplete);
		tweenerReferences.Add(newTween);
		canvasGroupUI2.gameObject.SetActive(true);
		canvasGroupUI2.DOFade(1f, initialFadeTime);
		canvasGroupUI3.gameObject.SetActive(true);
		canvasGroupUI3.DOFade(1f, initialFadeTime);
	}

	private void OnRewardScreenAdFailed() {
		CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("adserrorbody"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupIncentAd1Failed, 0f, 28);
		Invoke(nameof(ReenableBackButton), 0.25f);
	}

	private void OnBloomFadeInComplete() {
		bloomFadeInComplete = true;
	}

	/// <summary>
	/// Pops the screen pushed in OnEnable and drops every subscription, so a disabled instance no
	/// longer reacts to backend or ad events.
	/// </summary>
	void OnDisable() {
		ScreenStack.PopScreen();
		EventDispatcher.Instance.UnsubscribeC("OnResolutionChanged", OnResolutionChanged);
		EventDispatcher.Instance.UnsubscribeC(onRequestCheckForUpdatesSuccess, OnRequestCheckForUpdatesSuccess);
		EventDispatcher.Instance.UnsubscribeC(onRequestCheckForUpdatesException, OnRequestCheckForUpdatesException);
		EventDispatcher.Instance.UnsubscribeC(onRequestSaveChapterSnapshotsDone, StandaloneChapterEndSnapshotSaveDoneCallback);
		EventDispatcher.Instance.UnsubscribeC(onBackendGetIncentRewardAdSuccess, IncentAdRewardedSuccessCallback);
		EventDispatcher.Instance.UnsubscribeC(onBackendGetIncentRewardAdException, OnBackendGetIncentRewardAdException);
		EventDispatcher.Instance.UnsubscribeC(onRewardScreenAdsProviderAdSuccess, RequestIncentAdReward);
		EventDispatcher.Instance.UnsubscribeC(onRewardScreenAdsProviderAdFailed, OnRewardScreenAdFailed);
		storyHeader = null;
	}

	private void OnRequestCheckForUpdatesSuccess() {
		// In firewalled regions the snapshot save goes out now as its own request. When it is
		// sent, returning here leaves the bundle load to
		// StandaloneChapterEndSnapshotSaveDoneCallback. When it is not sent or throws, the bundles
		// load at once.
		if (firewallStaged) {
			firewallStaged = false;
			try {
				if (BackendOperationsManager.Instance2.RequestSaveChapterSnapshots(onRequestSaveChapterSnapshotsDone, onRequestSaveChapterSnapshotsDone)) {
					GameUtils.LogDebugIfEnabled("=== RU FIREWALL === chapter end request 2: standalone snapshots save sent, the bundles request waits for it");
					return;
				}
			} catch (System.Exception exception) {
				GameUtils.LogException3(exception);
			}
		}
		DoLoadDefaultBundles();
	}

	/// <summary>
	/// Bundles are requested only when no loading-environment cache entry is active. The music
	/// fade, fader fade-in and restart happen either way, and the restart runs when the fade ends.
	/// </summary>
	private void DoLoadDefaultBundles() {
		CommonUserInterface.Instance.HideConnectingAnimation();
		AudioManager.SharedInstance.KillMusic("", CommonUserInterface.Instance.GetFader().GetFadeInDuration());
		if (!LoadingEnvironmentCache.HasActiveEntry()) {
			BackendOperationsManager.Instance2.RequestLoadDefaultBundles("OnBackendGetDefaultBundlesSuccess", "OnBackendGetDefaultBundlesException", true);
		}
		CommonUserInterface.Instance.GetFader().FadeIn(RestartAppAfterFade);
	}

	private void RestartAppAfterFade() {
		AppManager.Instance.RestartApp(false, false);
	}

	/// <summary>
	/// Waits three frames before starting music, then tries "musreward", then the
	/// anthology-specific key built from the fallback slot, and plays "reward" only when both fail.
	/// </summary>
	private IEnumerator PlayRewardMusic() {
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		if (!AudioManager.SharedInstance.PlayMusic("musreward", true, -1f, false) && !AudioManager.SharedInstance.PlayMusic("musreward" + Account.Instance2.GetFallbackSlot().AnthologyIndex.ToString(), true, -1f, false)) {
			AudioManager.SharedInstance.PlayMusic("reward", true, -1f, false);
		}
	}

	// This function is called when the object is becoming enabled and active ///////////
	void OnEnable() {
		// Guards the layout tweaks so a layout exception is logged and the reward logic below
		// still runs.
		try {
			// The button moves only when its parent is named PivotButton. A larger gem total moves
			// it further left: above 10000 by 50, above 1000 by 30, above 100 by 15. For example,
			// 2500 gems gives -30.
			if (null != doubleRewardButton && null != doubleRewardButton.transform.parent && null != doubleRewardButton.transform.parent.gameObject
				&& doubleRewardButton.transform.parent.gameObject.name.Equals("PivotButton")) {
				if (Account.Instance2.BestScore.Value() > 10000) {
					LayoutHelper.MoveRectTransformAnchoredPosWorld(doubleRewardButton.transform.parent.gameObject.GetComponent<RectTransform>(), -50f, 0f);
				}
				else if (Account.Instance2.BestScore.Value() > 1000) {
					LayoutHelper.MoveRectTransformAnchoredPosWorld(doubleRewardButton.transform.parent.gameObject.GetComponent<RectTransform>(), -30f, 0f);
				}
				else if (Account.Instance2.BestScore.Value() > 100) {
					LayoutHelper.MoveRectTransformAnchoredPosWorld(doubleRewardButton.transform.parent.gameObject.GetComponent<RectTransform>(), -15f, 0f);
				}
				// Narrow screens add a further shift of -200 times the clamped ratio. Example: a
				// scale result of 0.9 gives ratio 0.1 and an extra -20.
				if (NarrowScreenScaler.ScreenIsTooNarrow(887f)) {
					float ratio = Mathf.Abs(1f - NarrowScreenScaler.CalculateNewScaleUtil(887f, AspectRatioPreset.aspectRatio216));
					ratio = Mathf.Clamp01(ratio);
					LayoutHelper.MoveRectTransformAnchoredPosWorld(doubleRewardButton.transform.parent.gameObject.GetComponent<RectTransform>(), -200f * ratio, 0f);
				}
			}
		}
		catch (System.Exception exception) {
			GameUtils.LogException3(exception);
		}
		LobbyTopMatchSelectorManager.updatePlayerPrefsWithAvatarDataOnAwake = true;

		// Commits the story and snapshots the collections before any gems are granted or backend
		// requests are queued.
		Account.Instance2.CommitCurrentStory();
		Account.Instance2.SnapshotCollections();
		EnsureIncentAdCountdown();
		AssetLookup.UnloadAvatarPackBundle();
		AssetLookup.UnloadAvatarExtensionBundle();
		AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAnthologyAvatar, -1);
		AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAnthologyLounge, -1);

		CommonUserInterface.Instance.GetFader().FadeOut(initialFadeTime, null);

		// Logged only on the install day, when GemCount is exactly 1.
		if (Account.Instance2.GetDaysSinceInstall() < 1 && 1 == Account.Instance2.GemCount) {
			FirebaseAnalyticsManager.Instance.LogEvent(true, TelemetryEventCode.d1Ret.ToString(), ClientEventCode.d1Board.ToString(), AnalyticsEventId.d1Reward.ToString(), true, false);
		}

		StartFadeIn();
		EventDispatcher.Instance.Subscribe("OnResolutionChanged", OnResolutionChanged);
		EventDispatcher.Instance.Subscribe(onRequestCheckForUpdatesSuccess, OnRequestCheckForUpdatesSuccess);
		EventDispatcher.Instance.Subscribe(onRequestCheckForUpdatesException, OnRequestCheckForUpdatesException);
		EventDispatcher.Instance.Subscribe(onRequestSaveChapterSnapshotsDone, StandaloneChapterEndSnapshotSaveDoneCallback);
		EventDispatcher.Instance.Subscribe(onBackendGetIncentRewardAdSuccess, IncentAdRewardedSuccessCallback);
		EventDispatcher.Instance.Subscribe(onBackendGetIncentRewardAdException, OnBackendGetIncentRewardAdException);
		EventDispatcher.Instance.Subscribe(onRewardScreenAdsProviderAdSuccess, RequestIncentAdReward);
		EventDispatcher.Instance.Subscribe(onRewardScreenAdsProviderAdFailed, OnRewardScreenAdFailed);
		ScreenStack.PushScreen(UiScreenId.screenReward);

		if (null != storyHeader) {
			AssetAnthology anthology = AssetLookup.GetAnthologyByStorySafe(storyHeader.index);
			StorySaveData storySave = Account.Instance2.GetStorySaveSafe(storyHeader.index, -1);
			AnthologySave anthologySave = Account.Instance2.GetOrCreateRecord(anthology.header.index);

			// The label shows the ad bonus from GetIncentAdMultipliersIncrement; the same value is
			// added later when the reward is collected.
			textDoubleReward.SetText("+" + GetIncentAdMultipliersIncrement().ToString(), true);
			if (null != doubleRewardTutorial) {
				if (!PlayerPrefs.HasKey("doublerewardtut")) {
					PlayerPrefs.SetInt("doublerewardtut", 1);
					PlayerPrefs.Save();
					doubleRewardTutorial.SetActive(true);
				}
				else {
					doubleRewardTutorial.SetActive(false);
				}
			}

			// chapterProgress[1] is used as the chapter number throughout this method, for the
			// milestone check, the rewarded flag and the rating and completion requests.
			milestoneChapter = Account.Instance2.IsMilestone(storySave.Header.Index, storySave.Header.Progress[1]);
			// If this throws, anthologyFinished keeps its earlier value (false unless set before)
			// and the error is logged.
			try {
				anthologyFinished = anthology.header.IsChapterOverTotalStrict(anthologySave.GetDefaultSlotValue(-1));
				// A one-chapter story synced with its prequel never counts as finishing the
				// anthology.
				if (storyHeader.totalChaptersCount == 1 && storyHeader.syncWithPrequel) {
					anthologyFinished = false;
				}
			}
			catch (System.Exception exception) {
				GameUtils.LogException3(exception);
			}

			if (anthology.header.shortGemsNumberFormat) {
				textHardCurrencyAmount.GetComponent<AnimationTextIncrement>().EnableShortNumberFormat();
			}
			textHardCurrencyAmount.GetComponent<AnimationTextIncrement>().Set(Account.Instance2.BestScore.Value(), -1f, 0f);

			// First clear. The gem amount is chosen in this order: milestone (GetFacr), then
			// anthology finished (GetLacr), then the pass-based GetHcfcValue. Marking the chapter
			// as rewarded sends a later replay into the else branch.
			if (!Account.Instance2.HasAssetLevel(storySave.Header.Index, storySave.Header.Progress[1])) {
				if (milestoneChapter) {
					GrantChapterGems(GameBalance.Instance.GetFacr());
				}
				else if (anthologyFinished) {
					GrantChapterGems(GameBalance.Instance.GetLacr());
				}
				else {
					GrantChapterGems(GameBalance.Instance.GetHcfcValue(EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true)));
				}
				storySave.Header.AddToCachedChoiceAlt(storySave.Header.Progress[1]);
				Account.Instance2.SeasonLosses++;
				// The double reward is offered on a first clear only for a regular chapter, and
				// only when PlatformChecks.IsNeverAllowed is true and a rewarded ad is ready.
				SetupDoubleRewardButton(PlatformChecks.IsNeverAllowed() && AdsManagerLP.Instance.IsReadyRewarded() && !milestoneChapter && !anthologyFinished);
			}
			else {
				// Replay. Story indices divisible by 5 at chapter 0 grant nothing and hide the
				// button; for example, story 10 at chapter 0. Every other replay grants
				// GetBlankKeyIntFourth.
				chapterReplayed = true;
				if (storyHeader.index % 5 == 0 && storySave.Header.Progress[1] == 0) {
					textHardCurrencyIncrement.SetText("", true);
					doubleRewardButton.gameObject.SetActive(false);
				}
				else {
					if (anthology.header.shortGemsNumberFormat) {
						textHardCurrencyAmount.GetComponent<AnimationTextIncrement>().EnableShortNumberFormat();
					}
					GrantChapterGems(GameBalance.Instance.GetBlankKeyIntFourth());
					SetupDoubleRewardButton(PlatformChecks.IsNeverAllowed() && AdsManagerLP.Instance.IsReadyRewarded());
				}
			}

			// Anthology lists are applied before story lists, and within each the shown layers
			// come before the hidden ones.
			for (int i = 0; i < anthologySave.ActiveMarkers.Count; i++) {
				ShowHideLayer(anthologySave.ActiveMarkers[i], 1f, 1f, 0f, true);
			}
			for (int i = 0; i < anthologySave.DisabledNames.Count; i++) {
				ShowHideLayer(anthologySave.DisabledNames[i], 0f, 0f, 0f, false);
			}
			for (int i = 0; i < storySave.Body.EnabledVideoLayers.Count; i++) {
				ShowHideLayer(storySave.Body.EnabledVideoLayers[i], 1f, 1f, 0f, true);
			}
			for (int i = 0; i < storySave.Body.BlurredFocusItems.Count; i++) {
				ShowHideLayer(storySave.Body.BlurredFocusItems[i], 0f, 0f, 0f, false);
			}

			// Only stats the anthology defines get drawn; ShowStatResult returns early for the
			// rest.
			ShowStatResult(0, textStat0Increment, textStat0Amount, textStat0, stat0icon, anthology, storySave);
			ShowStatResult(1, textStat1Increment, textStat1Amount, textStat1, stat1icon, anthology, storySave);
			ShowStatResult(2, textStat2Increment, textStat2Amount, textStat2, stat2icon, anthology, storySave);
			ShowStatResult(3, textStat3Increment, textStat3Amount, textStat3, stat3icon, anthology, storySave);
			ShowStatResult(4, textStat4Increment, textStat4Amount, textStat4, stat4icon, anthology, storySave);
			ShowStatResult(5, textStat5Increment, textStat5Amount, textStat5, stat5icon, anthology, storySave);
			ShowStatResult(6, textStat6Increment, textStat6Amount, textStat6, stat6icon, anthology, storySave);

			textHardCurrency.SetText(GetStatTitlePrefix(anthology) + LocalizationManager2.Instance.GetLocalizedText("incentadhard"), true);

			// A rating is queued only when the player chose at least one star.
			if (StarRatingSelector.lastRating > 0) {
				BackendOperationsManager.Instance2.PostponeRequestRateChapter(storyHeader.index, storySave.Header.Progress[1], StarRatingSelector.lastRating);
			}
			BackendOperationsManager.Instance2.PostponeRequestStoryChapterComplete(Account.ComposeId2(storyHeader.index, Account.Instance2.GetSaveSlotForStory(storyHeader.index)), storySave.Header.Progress[1]);
			// Decides whether the snapshot save joins the queued batch now or is sent on its own
			// after Continue, from OnRequestCheckForUpdatesSuccess.
			firewallStaged = GeoLocationManager.GeoZoneMayBeFirewalled(LanguageManager.Instance.GetSelectedLanguage());
			if (!firewallStaged) {
				BackendOperationsManager.Instance2.QueueRequestSaveChapterSnapshots();
			}
			else {
				GameUtils.LogDebugIfEnabled("=== RU FIREWALL === chapter end: snapshots save deferred to a standalone second request, the storyChapterComplete envelope stays replay-cacheable");
			}
			BackendOperationsManager.Instance2.QueueRequestSaveAvatarCollections();
			BackendOperationsManager.Instance2.QueueRequestSaveSync();
			// Avatar social stats are requested only when the variant count differs from
			// EffectCount and neither balance flag is set.
			if (Account.Instance2.GetOrCreateRecord(anthology.header.index).CountAvatarVariants() != Account.Instance2.GetOrCreateRecord(anthology.header.index).EffectCount && !GameBalance.Instance.IsFdsmSet() && !GameBalance.Instance.IsBlankKeySet()) {
				BackendOperationsManager.Instance2.QueueRequestGetSocialStatsAvatar(anthology.header.index, Account.Instance2.GetOrCreateRecord(anthology.header.index).CountAvatarVariants());
			}
			if (Account.Instance2.ReferrerUrl.Length > 0) {
				BackendOperationsManager.Instance2.QueueAchievementsSync();
			}
			// Must run after ShowStatResult and every read of chapter progress above, since it
			// clears the chapter data those reads use.
			storySave.Body.Reset();
			// Once the current chapter is past the story's total, the story is marked as not
			// started.
			if (storyHeader.IsChapterOverTotalStrict(storySave.Header.GetCurrentProgressIndex())) {
				storySave.SetStarted(false);
			}
		}
		else {
			GameUtils.LogDebugIfOn("SceneRewardManager.OnEnable() - storyHeader is null.");
		}
		// Music starts even when storyHeader is null.
		StartCoroutine(PlayRewardMusic());
	}

	/// <summary>
	/// The increment label animates after statAnimationDelay and the total counts up after 1.5
	/// times that. With a delay of 1 the label appears at 1s and the total at 1.5s. The account is
	/// credited at once.
	/// </summary>
	private void GrantChapterGems(int amount) {
		textHardCurrencyAmount.GetComponent<AnimationTextIncrement>().Increment(amount, 0.5f, statAnimationDelay * 1.5f);
		textHardCurrencyIncrement.GetComponent<AnimationTextIncrement>().Set(amount, 0.5f, statAnimationDelay);
		Account.Instance2.BestScore.AddToValue(amount);
	}

	/// <summary>
	/// With a nonzero ThumbnailCount the timer is reset with that delay and the button stays locked
	/// until UpdateDoubleRewardTimer sees the trigger. When unavailable, the button is hidden.
	/// </summary>
	private void SetupDoubleRewardButton(bool available) {
		if (available) {
			if (Account.Instance2.ThumbnailCount == 0) {
				doubleRewardButton.interactable = true;
			}
			else {
				incentAdCountdown.ResetWithDelay(Account.Instance2.ThumbnailCount);
				doubleRewardButton.interactable = false;
			}
		}
		else {
			doubleRewardButton.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Anthologies below index 28 always get two spaces, for example index 5 gives "  ". Later ones
	/// get one space only when addSpaceBeforeStatTitle is set.
	/// </summary>
	private string GetStatTitlePrefix(AssetAnthology anthology) {
		if (anthology.header.index < 28) return "  ";
		if (anthology.header.addSpaceBeforeStatTitle) return " ";
		return "";
	}

	/// <summary>
	/// Returns when the text field is missing or the anthology defines no stat at this index; with
	/// 4 stat variables, indices 4 to 6 stay untouched. The counter counts up from stats minus
	/// increment: total 12 and increment 3 count from 9 to 12.
	/// </summary>
	private void ShowStatResult(int statIndex, TextMeshProUGUI textIncrement, TextMeshProUGUI textAmount, TextMeshProUGUI textTitle, GameObject icon, AssetAnthology anthology, StorySaveData storySave) {
		if (null == textIncrement || anthology.header.inkStatVariables.Count <= statIndex) return;
		int increment = storySave.Body.Components[statIndex].Value();
		if (increment != 0) {
			textIncrement.GetComponent<AnimationTextIncrement>().Set(increment, 0.5f, statAnimationDelay);
		}
		else {
			textIncrement.SetText("", true);
		}
		AnimationTextIncrement amountAnimation = textAmount.GetComponent<AnimationTextIncrement>();
		amountAnimation.Set(stats[statIndex] - increment, -1f, 0f);
		amountAnimation.Increment(increment, 0.5f, statAnimationDelay * 1.5f);
		textTitle.SetText(GetStatTitlePrefix(anthology) + AssetLookup.LookupLocalizedText("anthology" + anthology.header.GetAnthologyNumber().ToString() + "stat" + statIndex + "long", "common", LanguageManager.Instance.GetSelectedLanguage()), true);
		// Since && binds tighter than ||, the row is hidden for any earlier story, or for the
		// minimum story at an earlier chapter. With minimum story 3, chapter 2: story 3 chapter 1
		// is hidden, story 4 is shown.
		if (storyHeader.index < anthology.header.inkStatVariablesMinStory[statIndex] || storyHeader.index == anthology.header.inkStatVariablesMinStory[statIndex] && storySave.Header.Progress[1] < anthology.header.inkStatVariablesMinChapter[statIndex]) {
			textIncrement.gameObject.SetActive(false);
			textAmount.gameObject.SetActive(false);
			textTitle.gameObject.SetActive(false);
			icon.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Runs every frame. When the timer fires, ThumbnailCount is reset to 0, so the next frame
	/// hides the timer block and the button stays usable.
	/// </summary>
	void UpdateDoubleRewardTimer() {
		if (doubleRewardButton.gameObject.activeSelf) {
			if (Account.Instance2.ThumbnailCount > 0) {
				doubleRewardTimerBlock.SetActive(true);
				textDoubleRewardTimer.SetText(GameUtils.FormatDurationHms((int)incentAdCountdown.GetRemainingSeconds()), true);
				if (incentAdCountdown.ConsumeTrigger()) {
					Account.Instance2.ThumbnailCount = 0;
					doubleRewardButton.interactable = true;
				}
			}
			else {
				doubleRewardButton.interactable = true;
				doubleRewardTimerBlock.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Acquired once and reused; SetupDoubleRewardButton resets it with the real delay when a
	/// cooldown is pending.
	/// </summary>
	private void EnsureIncentAdCountdown() {
		if (incentAdCountdown == null) {
			incentAdCountdown = PooledTimer.Acquire(1000000f);
		}
	}

    /// <summary>
    /// The multiplier stays 1 unless a game pass with time left is found. Example: GetIahcValue of
    /// 20 with a pass multiplier of 2 gives 40.
    /// </summary>
    private int GetIncentAdMultipliersIncrement() {
		PassProductInfo activePass = EntryRegistry.GetEntryByKeyWithFallback(PassCategory.gamePass);
		int multiplier = 1;
		if (activePass != null && activePass.HasAnyTimeLeft()) {
			multiplier = GameBalance.Instance.GetPurchaseSlotValueAlt(GameBalance.Instance.GetGpskuWithSuffix(activePass.PassType), GamePassBalanceKey.gpbpIncentAdMultiplier, 1 == Account.Instance2.CoinLimit);
		}
		return GameBalance.Instance.GetIahcValue(1) * multiplier;
	}

	/// <summary>
	/// Runs after the standalone snapshot save succeeds or fails, resuming the path
	/// DoLoadDefaultBundles would have taken directly.
	/// </summary>
	private void StandaloneChapterEndSnapshotSaveDoneCallback() {
		GameUtils.LogDebugIfEnabled("=== RU FIREWALL === chapter end request 2 returned, continuing to the bundles request");
		DoLoadDefaultBundles();
	}

	private void RestartAfterResolutionChange() {
		AppManager.Instance.RestartApp(true, false);
	}

	// Update is called once per frame
	void Update() {
		// The connecting animation shows asset-loading progress on every frame, including during
		// the bundle load after Continue.
		CommonUserInterface.Instance.UpdateConnectionAnimationProgress(AssetsManager.Instance2.GetLoadingProgressSnapshot().GetProgress());
		UpdateDoubleRewardTimer();
		// The flicker waits for the bloom tween to finish, so the two never write the bloom in the
		// same frame.
		if (bloomFadeInComplete && null != candleEffectAlpha) {
			imageEffectsUI2.GetBloomEffect().bloomIntensity = maxBloomIntensity + candleEffectAlpha.GetAlpha() * 1.5f;
		}
	}

	/// <summary>
	/// Turns the back button back on, which the ad flow had turned off. Retry calls
	/// RequestIncentAdReward again without another ad.
	/// </summary>
	private void OnBackendGetIncentRewardAdException() {
		SystemBackButtonManager.SetActiveGlobal(true);
		CommonUserInterface.Instance.HideConnectingAnimation();
		CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("app42error") + " (" + Account.Instance2.DeviceId + ")", LocalizationManager2.Instance.GetLocalizedText("retry"), RequestIncentAdReward, UiScreenId.popupBackendError, 0f, 28);
	}

	/// <summary>
	/// Called through Invoke with a 0.25s delay after an ad failure.
	/// </summary>
	private void ReenableBackButton() {
		SystemBackButtonManager.SetActiveGlobal(true);
	}
}
