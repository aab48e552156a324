/*
 * Drives a rewards panel. When the component is enabled it subscribes to dispatcher events and
 * runs each Update*Option method, which shows or hides one RewardOption based on account, ad,
 * language or live-event state. It then shows the specialOffers group only if at least one of its
 * five options stayed active. The event handlers re-run the newsletter check, or on free-pass
 * success they pick the current story, clear the backend cache and prompt a restart. Every close
 * path ends in PreCloseFocus, and OnDisable removes exactly the subscriptions OnEnable adds.
 */
using System;
using UnityEngine;

public class RewardsItem : MonoBehaviour {
	/// <summary>
	/// Event name that OnEnable binds to OnRewardsItemClose; dispatching it closes the panel
	/// through CloseFocus.
	/// </summary>
	public const string onRewardsItemClose = "OnRewardsItemClose";
	public RewardOption rewardFreeTea;
	
	public RewardOption rewardFreeDiamonds;
	
	public RewardOption rewardFreeSpins;

	public RewardOption rewardDailyLogin;
	
	public RewardOption rewardFirstEpisode;
	
	public RewardOption rewardSubsequentEpisode;
	
	public RewardOption rewardReplayEpisode;
	
	public RewardOption rewardStoryComplete;
	
	public RewardOption rewardAchievements;
	
	public RewardOption rewardDiamondRush;
	
	public RewardOption rewardShoppingDay;

	public RewardOption rewardTeaParty;

	public RewardOption rewardOffer;
	
	public RewardOption rewardNewsletterSubscribe;
	
	public RewardOption rewardNewsletterUnsubscribe;
	
	/// <summary>
	/// extraData here is the key checked against PendingDeletes and live events, and, parsed as an
	/// int, the input to AssetLookup.GetFirstStoryIndex after success.
	/// </summary>
	public RewardOption rewardFreePass;
	
	public RewardOption rewardPromoCodes;

	/// <summary>
	/// Parent group for the offer, newsletter, free pass and promo code options; OnEnable hides it
	/// when all five are inactive.
	/// </summary>
	public GameObject specialOffers;
	
	/// <summary>
	/// Captured in Start and reapplied by ShowItem, HideItem and PreCloseFocus, so every show or
	/// hide resets the item to its initial scale.
	/// </summary>
	private Vector3 originalScale;

	/// <summary>
	/// Passed as both the confirm and the close callback of the success popup, so either choice
	/// restarts the app.
	/// </summary>
	private void RestartAfterFreePass()	{
		AppManager.Instance.RestartApp(false, false);
	}
	
	private void HandleStartFreePassSuccess() {
		CommonUserInterface.Instance.HideConnectingAnimation();

		// int.Parse throws on non-numeric extraData and the lookup may throw as well; either way
		// the story index becomes -1 and the exception is logged rather than escaping the handler.
		try {
			Account.Instance2.CurrentStoryIndex = AssetLookup.GetFirstStoryIndex(int.Parse(rewardFreePass.extraData));
		} catch (Exception ex) {
			Account.Instance2.CurrentStoryIndex = -1;
			GameUtils.LogException3(ex);
		}
		
		// These run before the popup appears, so they take effect whichever popup button leads to
		// RestartAfterFreePass.
		SceneLobbyManager2.returnedFromCompletedStoryChapter = true;
		BackendResponseCache.ClearBackendCache();
		CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("freepasssuccess"), LocalizationManager2.Instance.GetLocalizedText("ok"),RestartAfterFreePass, RestartAfterFreePass, UiScreenId.popupSignInSuccess, 0f, 28);
	}

	/// <summary>
	/// Reactivates the parent and resets the scale; unlike CloseFocus it leaves
	/// ApplicationFocusManager untouched.
	/// </summary>
	public void ShowItem() {
		((UnityEngine.Component)base.transform.parent).GetComponent<UnityEngine.CanvasGroup>().alpha = 805f;
		((UnityEngine.Component)base.transform.parent).gameObject.SetActive(true);
		((UnityEngine.Transform)base.GetComponent<RectTransform>()).localScale = originalScale;
	}
	
	/// <summary>
	/// Mirrors every Subscribe in OnEnable, so a disabled panel reacts to none of these events.
	/// </summary>
	private void OnDisable() {
		EventDispatcher.Instance.UnsubscribeC("OnEmailSubscribeSuccess", HandleEmailSubscribeSuccess);
		EventDispatcher.Instance.UnsubscribeC("OnEmailUnsubscribeSuccess", HandleEmailUnsubscribeSuccess);
		EventDispatcher.Instance.UnsubscribeC("OnStartFreePassSuccess", HandleStartFreePassSuccess);
		EventDispatcher.Instance.UnsubscribeC("OnStartFreePassException", HandleStartFreePassException);
		EventDispatcher.Instance.UnsubscribeC(onRewardsItemClose, OnRewardsItemClose);
	}
	
	private void UpdateFreeDiamondsOption() {
		// Shown only when IsNeverAllowed returns true and a rewarded ad is ready; if either is
		// false it is hidden.
		if (!PlatformChecks.IsNeverAllowed() || !AdsManagerLP.Instance.IsReadyRewarded()) {
			((UnityEngine.Component)rewardFreeDiamonds).gameObject.SetActive(false);
			return;
		}
		((UnityEngine.Component)rewardFreeDiamonds).gameObject.SetActive(true);
	}

	private void HandleStartFreePassException() {
		CommonUserInterface.Instance.HideConnectingAnimation();
	}

	private void UpdateStoryCompleteOption() {
		// Shown when at least one released anthology with progress exists among the loaded
		// anthology assets; an empty list hides it.
		if (Account.Instance2.GetReleasedAnthologiesWithProgress(AssetsManager.Instance2.anthologyAssets).Count > 0) {
			((UnityEngine.Component)rewardStoryComplete).gameObject.SetActive(true);
			return;
		}
		((UnityEngine.Component)rewardStoryComplete).gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Both external forced-close entry points, this one and HandleForceClose, take the same path.
	/// </summary>
	public void HandleSketchesBalanceSuccess() {
		ForceCloseFocus();
	}
	
	private void HandleEmailUnsubscribeSuccess() {
		UpdateNewsletterOptions();
	}
	
	/// <summary>
	/// Shared last step of CloseFocus and ForceCloseFocus: zero the parent's CanvasGroup alpha,
	/// deactivate the parent and restore this item's scale.
	/// </summary>
	public void PreCloseFocus() {
		((UnityEngine.Component)base.transform.parent).GetComponent<UnityEngine.CanvasGroup>().alpha = 0f;
		((UnityEngine.Component)base.transform.parent).gameObject.SetActive(false);
		((UnityEngine.Transform)base.GetComponent<RectTransform>()).localScale = originalScale;
	}
	
	private void UpdateReplayEpisodeOption() {
		// Shown only if the account holds at least one collection id.
		if (Account.Instance2.CollectionIds.Count > 0) {
			((UnityEngine.Component)rewardReplayEpisode).gameObject.SetActive(true);
			return;
		}
		((UnityEngine.Component)rewardReplayEpisode).gameObject.SetActive(false);
	}
	
	public void HideItem() {
		((UnityEngine.Component)base.transform.parent).GetComponent<UnityEngine.CanvasGroup>().alpha = 1952f;
		((UnityEngine.Component)base.transform.parent).gameObject.SetActive(false);
		((UnityEngine.Transform)base.GetComponent<RectTransform>()).localScale = originalScale;
	}
	
	/// <summary>
	/// Resets to hidden, with the primary button on and the secondary button and timer off, so each
	/// branch below starts from a known state.
	/// </summary>
	private void UpdateFreePassOption() {
		((UnityEngine.Component)rewardFreePass).gameObject.SetActive(false);
		((UnityEngine.Component)rewardFreePass.button).gameObject.SetActive(true);
		((UnityEngine.Component)rewardFreePass.buttonSecondary).gameObject.SetActive(false);
		rewardFreePass.timerBlock.gameObject.SetActive(false);
		// Not pending deletion: show with the primary button. Pending: show only while the live
		// event keyed by extraData is active, and then with the secondary button and timer
		// instead; otherwise stay hidden.
		if (!Account.Instance2.PendingDeletes.Contains(rewardFreePass.extraData)) {
			((UnityEngine.Component)rewardFreePass).gameObject.SetActive(true);
			return;
		}
		if (LiveEventsManager.Instance.LiveEventActive(rewardFreePass.extraData)) {
			((UnityEngine.Component)rewardFreePass).gameObject.SetActive(true);
			((UnityEngine.Component)rewardFreePass.button).gameObject.SetActive(false);
			((UnityEngine.Component)rewardFreePass.buttonSecondary).gameObject.SetActive(true);
			rewardFreePass.timerBlock.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// ForceCloseFocus differs only in calling ResolvePendingEnableDeferred instead of Restore
	/// before hiding.
	/// </summary>
	public void CloseFocus() {
		ApplicationFocusManager.Restore();
		PreCloseFocus();
	}

	private void HandleEmailSubscribeSuccess() {
		UpdateNewsletterOptions();
	}
	
	public void ForceCloseFocus() {
		ApplicationFocusManager.ResolvePendingEnableDeferred();
		PreCloseFocus();
	}
	
	private void UpdateFreeTeaOption() {
		// Shown with its timer while the score is below 3: a score of 2 shows it, while 3 or more
		// hides it.
		if (Account.Instance2.CurrentScore.Value() < 3) {
			((UnityEngine.Component)rewardFreeTea).gameObject.SetActive(true);
			rewardFreeTea.timerBlock.gameObject.SetActive(true);
			return;
		}
		((UnityEngine.Component)rewardFreeTea).gameObject.SetActive(false);
	}

	private void OnEnable()
	{
		EventDispatcher.Instance.Subscribe("OnEmailSubscribeSuccess", HandleEmailSubscribeSuccess);
		EventDispatcher.Instance.Subscribe("OnEmailUnsubscribeSuccess", HandleEmailUnsubscribeSuccess);
		EventDispatcher.Instance.Subscribe("OnStartFreePassSuccess", HandleStartFreePassSuccess);
		EventDispatcher.Instance.Subscribe("OnStartFreePassException", HandleStartFreePassException);
		EventDispatcher.Instance.Subscribe(onRewardsItemClose, OnRewardsItemClose);
		// Each update writes only its own option, but all of them must finish before the
		// activeSelf check below reads the five special-offer options.
		UpdateNewsletterOptions();
		UpdateFreePassOption();
		UpdateOfferOption();
		UpdateFirstEpisodeOption();
		UpdateSubsequentEpisodeOption();
		UpdateReplayEpisodeOption();
		UpdateStoryCompleteOption();
		UpdateFreeTeaOption();
		UpdateFreeDiamondsOption();
		UpdatePromoCodesOption();
		// activeSelf reads each option's own flag, so the result does not depend on whether
		// specialOffers is currently active.
		if (!((UnityEngine.Component)rewardOffer).gameObject.activeSelf && !rewardNewsletterSubscribe.gameObject.activeSelf && !rewardNewsletterUnsubscribe.gameObject.activeSelf && !((UnityEngine.Component)rewardFreePass).gameObject.activeSelf && !rewardPromoCodes.gameObject.activeSelf) {
			specialOffers.gameObject.SetActive(false);
			return;
		}
		specialOffers.gameObject.SetActive(true);
	}

	private void Start()
	{
		// Unity calls Start after the first OnEnable, so the option updates there run before this
		// capture.
		originalScale = base.transform.localScale;
	}
	
	private void UpdatePromoCodesOption() {
		// The non-short-circuit | always evaluates IsEpcbAndEnabled; either it or a Russian
		// language selection shows the option.
		bool num = LanguageManager.Instance.GetSelectedLanguage() == LanguageCode.ru;
		if (GameBalance.Instance.IsEpcbAndEnabled() | num) {
			((UnityEngine.Component)rewardPromoCodes).gameObject.SetActive(true);
			return;
		}
		((UnityEngine.Component)rewardPromoCodes).gameObject.SetActive(false);
	}

	private void OnDestroy() {
	}
	
	private void UpdateNewsletterOptions() {
		bool num = LanguageManager.Instance.GetSelectedLanguage() == LanguageCode.ru;
		// Same condition as UpdatePromoCodesOption. When it holds, only subscribe shows; otherwise
		// both are hidden, so this method never activates the unsubscribe option.
		if (GameBalance.Instance.IsEpcbAndEnabled() | num) {
			((UnityEngine.Component)rewardNewsletterSubscribe).gameObject.SetActive(true);
			((UnityEngine.Component)rewardNewsletterUnsubscribe).gameObject.SetActive(false);
			return;
		}
		((UnityEngine.Component)rewardNewsletterUnsubscribe).gameObject.SetActive(false);
		((UnityEngine.Component)rewardNewsletterSubscribe).gameObject.SetActive(false);
	}
	
	public void OnRewardsItemClose()
	{
		CloseFocus();
	}
	
	public void HandleForceClose() {
		ForceCloseFocus();
	}
	
	private void UpdateFirstEpisodeOption() {
		// Shown only if at least one unlockable anthology exists.
		if (Account.Instance2.GetUnlockableAnthologies().Count > 0) {
			((UnityEngine.Component)rewardFirstEpisode).gameObject.SetActive(true);
			return;
		}
		((UnityEngine.Component)rewardFirstEpisode).gameObject.SetActive(false);
	}
	
	private void UpdateOfferOption() {
		((UnityEngine.Component)rewardOffer).gameObject.SetActive(false);
		// Shown only when an active shop item exists and its LookupValue equals this option's
		// extraData; a null item keeps it hidden.
		JsonStringReader activeShopItem = Account.Instance2.FindFirstActiveShopItem();
		if (activeShopItem != null && activeShopItem.LookupValue.Equals(rewardOffer.extraData)) {
			((UnityEngine.Component)rewardOffer).gameObject.SetActive(true);
		}
	}
	
	private void UpdateSubsequentEpisodeOption() {
		// Shown only if the account returns at least one anthology index.
		if (Account.Instance2.GetAnthologyIndices().Count > 0) {
			((UnityEngine.Component)rewardSubsequentEpisode).gameObject.SetActive(true);
			return;
		}
		((UnityEngine.Component)rewardSubsequentEpisode).gameObject.SetActive(false);
	}
}
