/*
 * Drives the lounge screen, where the player browses story characters, previews their looks and
 * unlocks or applies one. Picking a character replaces the catalog and rebuilds the look carousel.
 * Picking a look either sends an unlock request to the backend or saves the skin into the current
 * story. Purchases go through a pair of calls that must run in order: the lounge first disables
 * its own canvases and cameras, then restores exactly those when it is back on top of the screen
 * stack. Coroutines and flags such as isBusy, awaitingAutoBuy and isLoungeTransitioning are shared
 * across these paths and gate input while work is pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class SceneLoungeManager : MonoBehaviour {
	/// <summary>
	/// Turns the info panel image into a raycast target so taps land on it, and adds the tap guard
	/// only once. A guard that already exists keeps whatever callback it had; onTap is wired only
	/// when the guard is created here.
	/// </summary>
	private void EnsureInfoPanelTapGuard() {
		if (null == loungeInfoPanelImage)
		{
			return;
		}
		loungeInfoPanelImage.raycastTarget = true;
		LoungeTapGuard loungeTapGuard = loungeInfoPanelImage.GetComponent<LoungeTapGuard>();
		if (null == loungeTapGuard)
		{
			loungeTapGuard = loungeInfoPanelImage.gameObject.AddComponent<LoungeTapGuard>();
			loungeTapGuard.onTap = () => OnLoungeInfoPanelClick();
		}
	}
	/// <summary>
	/// Starts a backend unlock for one look and locks the lounge with isBusy. The result comes back
	/// through onLoungeUnlockNpcSkinSuccess or onLoungeUnlockNpcSkinException. The pending flags
	/// are cleared first so an earlier auto-buy or confirm state cannot carry into this request.
	/// </summary>
	private void BeginLookSelection(int lookIndex) {
		premiumChoiceIndex = lookIndex;
		awaitingAutoBuy = false;
		awaitingPurchaseConfirm = false;
		isForceSyncRequested = false;
		isBusy = true;
		if (null != storyInterfaceHeaderManager)
		{
			storyInterfaceHeaderManager.Hide();
		}
		CommonUserInterface.Instance.ShowConnectingAnimation(96);
		// An IAP unlock sends a cost of -1 and a flag of 1. A currency unlock sends the skin's
		// Cursor value as its cost and a flag of 0.
		bool useIAP = IsLookUnlockable(catalog.Skins[lookIndex]);
		int skinCost = useIAP ? -1 : catalog.Skins[lookIndex].Cursor;
		BackendOperationsManager.Instance2.RequestUnlockNpcSkin(onLoungeUnlockNpcSkinSuccess, onLoungeUnlockNpcSkinException, catalog.Skins[lookIndex].TargetSlot, skinCost, useIAP ? 1 : 0);
	}
	/// <summary>
	/// Waits one frame, then waits until the backend is no longer busy, and only then starts the
	/// unlock request.
	/// </summary>
	private IEnumerator LookSelectionRoutine(int lookIndex) {
		yield return new WaitForEndOfFrame();
		while (BackendOperationsManager.Instance2.IsBusy())
		{
			yield return null;
		}
		BeginLookSelection(lookIndex);
	}
	private void Awake() {
		if (null != loungeExtraResetButton) {
			initialResetButtonPosition = loungeExtraResetButton.transform.localPosition;
		}
	}
	/// <summary>
	/// Fades the group from fully visible to hidden in real time, ignoring time scale, and then
	/// deactivates it. For example, with fadeTime 0.5, alpha is 0.5 after 0.25 s and reaches 0 at
	/// 0.5 s. With a fadeTime of 0 or less the loop is skipped and alpha drops straight to 0. The
	/// group's own alpha animation is disabled first so it does not fight this fade.
	/// </summary>
	private IEnumerator EntranceFadeRoutine(CanvasGroup canvasGroup, AnimationCanvasGroupAlpha entranceAnimation, float fadeTime) {
		if (null != entranceAnimation)
		{
			entranceAnimation.enabled = false;
		}
		float timeProgress = 0.0f;
		while (timeProgress < fadeTime)
		{
			timeProgress += Time.unscaledDeltaTime;
			float timeScale = Mathf.Clamp01(timeProgress / fadeTime);
			canvasGroup.alpha = 1.0f - timeScale;
			yield return null;
		}
		if (null != canvasGroup)
		{
			canvasGroup.alpha = 0.0f;
		}
		GameObject nameParentObj = canvasGroup.gameObject;
		nameParentObj.SetActive(false);
	}
	public void OnLoungeNotEnoughDiamondsDecline() {
		// The offer popup appears only when there is an active shop item and the purchase manager
		// knows its product. In any other case declining does nothing.
		JsonStringReader _specialProduct = Account.Instance2.FindFirstActiveShopItem();
		if (_specialProduct != null && PurchaseManagerBridge.Instance.GetPurchaseManager().GetProductData(_specialProduct.LookupValue) != null)
		{
			CommonUserInterface.Instance.ShowPopupOffer(_specialProduct.LookupValue, CommonUserInterface.Instance.GetPurchasingViewManager().GetProductThumbnailGraphics(_specialProduct.LookupValue));
		}
	}
	/// <summary>
	/// Specialcurrency1 and specialcurrency2 get their own labels. Every other currency type falls
	/// through to the default label.
	/// </summary>
	private static string GetCurrencyLabel(CurrencyType currencyType) {
		if (currencyType == CurrencyType.specialCurrency1)
		{
			return AppConfig.Asset5EmojiIndex7;
		}
		else if (currencyType == CurrencyType.specialCurrency2)
		{
			return AppConfig.Asset5EmojiIndex8;
		}
		return AppConfig.Asset5EmojiIndex6;
	}
	/// <summary>
	/// Does nothing while a selection is in flight or the list is empty. Names are matched with
	/// exact string equality, and the first match wins. The old catalog is kept in
	/// previousCharacter before it is replaced, and any premium choice or auto-buy state is dropped
	/// so it cannot apply to the new character.
	/// </summary>
	private void SelectCharacterByName(string characterName) {
		if (isBusy)
		{
			return;
		}
		if (characterList.Count == 0)
		{
			return;
		}
		int lookIndex = -1;
		for (int i = 0; i < characterList.Count; i++)
		{
			if (characterList[i].NpcName.Equals(characterName))
			{
				lookIndex = i;
				break;
			}
		}
		if (lookIndex < 0)
		{
			return;
		}
		premiumChoiceIndex = -1;
		awaitingAutoBuy = false;
		currentCharacterIndex = lookIndex;
		previousCharacter = catalog;
		catalog = characterList[currentCharacterIndex];
		UpdateLoungeName();
		StampFrameAndHideHeader();
		FadeInLounge();
	}
	private void HideAndClearObject(ref GameObject target) {
		if (null != target)
		{
			target.SetActive(false);
			target = null;
		}
	}
	private void HideExtraNotification() {
		StopPendingCoroutine();
		if (null != loungeExtraNotificationGeneric)
		{
			loungeExtraNotificationGeneric.SetActive(false);
		}
	}
	/// <summary>
	/// Hides the lounge while the purchasing view is open. Only canvases and cameras that this
	/// method turns off are cached, so RestoreAfterPurchasing re-enables exactly those. The camera
	/// filter picks cameras in this scene whose own active flag is set, and leaves cameras from
	/// other scenes untouched.
	/// </summary>
	private void SuspendLoungeForPurchasing() {
		isLoungeTransitioning = true;
		if (null != storyInterfaceHeaderManager)
		{
			storyInterfaceHeaderManager.Hide();
		}
		if (null != storyInterfaceHeaderManager)
		{
			storyInterfaceHeaderManager.PauseEvents();
		}
		cachedCanvases.Clear();
		DisableCanvases(content);
		DisableCanvases(extendedChoicePivot);
		cachedCameras.Clear();
		Camera[] cameras = Camera.allCameras;
		for (int i=0; i<cameras.Length; i++)
		{
			if (null != cameras[i] && cameras[i].gameObject.scene == gameObject.scene && cameras[i].gameObject.activeSelf)
			{
				cameras[i].gameObject.SetActive(false);
				cachedCameras.Add(cameras[i]);
			}
		}
	}
	/// <summary>
	/// Replaces the list and resets the index. The current and previous catalogs are cleared, so
	/// nothing is selected until a character is chosen again.
	/// </summary>
	public void SetLoungeCharacters(List<LoungeCharacter> characters) {
		characterList = characters;
		currentCharacterIndex = 0;
		catalog = null;
		previousCharacter = null;
	}
	/// <summary>
	/// The base Y is captured only on the first call, so the offset is always applied to the
	/// original position rather than stacking up. For example, with base 100 and offset 20 the
	/// panel sits at 120 however many times this runs.
	/// </summary>
	private void ApplyInfoPanelOffset() {
		try
		{
			if (null == loungeInfoPanelImage)
			{
				return;
			}
			RectTransform loungeInfoPanelImageRT = loungeInfoPanelImage.rectTransform;
			if (!hasBaseAnchoredY)
			{
				baseAnchoredY = loungeInfoPanelImageRT.anchoredPosition.y;
				hasBaseAnchoredY = true;
			}
			loungeInfoPanelImageRT.anchoredPosition = new Vector2(loungeInfoPanelImageRT.anchoredPosition.x, baseAnchoredY + loungeInfoOffsetY);
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
	}
	/// <summary>
	/// Follows current story, then anthology, then anthology save, and asks whether the save's
	/// default slot is unlocked. Any missing link, or an exception, gives false.
	/// </summary>
	private static bool IsCurrentNpcOwned() {
		try
		{
			StorySaveData selectedEpisode = Account.Instance2.ResolveCurrentStory();
			if (selectedEpisode == null)
			{
				return false;
			}
			AssetAnthology cachedAnthology = AssetLookup.GetAnthologyByStoryUnsafe(selectedEpisode.Header.Index, true);
			if (null == cachedAnthology || null == cachedAnthology.header)
			{
				return false;
			}
			AnthologySave activeChapter = Account.Instance2.FindAnthologyEntry(cachedAnthology.header.index);
			if (activeChapter != null)
			{
				return cachedAnthology.header.IsSlotUnlocked(activeChapter.GetDefaultSlotValue(-1));
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
		return false;
	}
	/// <summary>
	/// Keeps first-seen order and skips null entries and null names. Duplicates are found with a
	/// linear Contains, so the cost grows quadratically with the list length.
	/// </summary>
	private List<string> GetDistinctCharacterNames() {
		List<string> npcIds = new List<string>();
		for (int i = 0; i < characterList.Count; i++)
		{
			if (characterList[i] != null && characterList[i].NpcName != null && !npcIds.Contains(characterList[i].NpcName))
			{
				npcIds.Add(characterList[i].NpcName);
			}
		}
		return npcIds;
	}
	private static string GetChooseLookTitle() {
		string choiceChapTitle = LocalizationManager2.Instance.GetLocalizedText("loungechoosetitle");
		// A missing, empty or "_not_found" localization falls back to the English text.
		if (choiceChapTitle == null || choiceChapTitle.Length == 0 || choiceChapTitle.EndsWith("_not_found"))
		{
			choiceChapTitle = "Choose a look";
		}
		// Commas and parentheses are swapped for look-alike characters, and the "$en" prefix is
		// added after the fallback so both paths get it.
		choiceChapTitle = "$en" + choiceChapTitle.Replace(",", "،").Replace("(", "〈").Replace(")", "〉");
		return choiceChapTitle;
	}
	private void ShowHeaderBlur() {
		if (null != loungeHeaderBlur)
		{
			loungeHeaderBlur.enabled = true;
		}
		CharacterRenderTexturePool.SetCharacterBandBlur(loungeHeaderBlur, false);
	}
	/// <summary>
	/// Opens settings only after the fader is no longer busy, the fade-out has finished and
	/// the social SDK reports initialized. Each of these waits polls once per frame with no
	/// timeout.
	/// </summary>
	private IEnumerator SettingsOpenRoutine() {
		while (CommonUserInterface.Instance.GetFader().IsBusy())
		{
			yield return null;
		}
		bool fadeOutComplete = false;
		CommonUserInterface.Instance.GetFader().FadeOut(() => fadeOutComplete = true);
		while (!fadeOutComplete)
		{
			yield return null;
		}
		FacebookManager.Instance.SDKInit();
		while (!FacebookManager.Instance.IsFacebookManagerInitialized())
		{
			yield return null;
		}
		CommonUserInterface.Instance.ShowSettings(false, defaultHeader.enablePostEffects, false);
	}
	private void OnLoungeAwakeHook() {
	}
	/// <summary>
	/// A null look is never unlockable. IAP-only looks always qualify, and unlocked looks qualify
	/// only while isPendingPurchase is set, which OnLoungeDualPaymentIapClick sets.
	/// </summary>
	private bool IsLookUnlockable(SessionState look) {
		return null != look && ((look.Category == CurrencyType.iapOnly) || (IsSkinUnlocked(look) && isPendingPurchase));
	}
	/// <summary>
	/// Only the primary text is checked for missing, empty or "_not_found". The fallback text is
	/// returned as it is.
	/// </summary>
	private static string GetLocalizedOrFallback(string primaryKey, string fallbackKey) {
		string specialCurrencyTToken = LocalizationManager2.Instance.GetLocalizedText(primaryKey);
		if (specialCurrencyTToken == null || specialCurrencyTToken.Length == 0 || specialCurrencyTToken.EndsWith("_not_found"))
		{
			return LocalizationManager2.Instance.GetLocalizedText(fallbackKey);
		}
		return specialCurrencyTToken;
	}
	/// <summary>
	/// Shows or hides the untagged effects and the "blur" effects together, following
	/// IsLoungeReadyToShow.
	/// </summary>
	private void UpdateImageEffects() {
		if (IsLoungeReadyToShow())
		{
			if (null != imageEffects)
			{
				imageEffects.ShowAllEffectsWithTag("");
				imageEffects.ShowAllEffectsWithTag("blur");
			}
		}
		else
		{
			if (null != imageEffects)
			{
				imageEffects.HideAllEffectsWithTag("");
				imageEffects.HideAllEffectsWithTag("blur");
			}
		}
	}
	/// <summary>
	/// The fader calls ClearCustomFaderIfReady once the fade-out completes, after the selection and
	/// carousel have been rebuilt.
	/// </summary>
	private void FadeOutToMainScreen() {
		StopNameAnimation();
		RefreshEnvironment();
		RebuildExtendedChoice();
		CommonUserInterface.Instance.GetFader().FadeOut(ClearCustomFaderIfReady);
	}
	private void StopNameAnimationAndReset() {
		StopLookSelectionRoutine();
		isExtraPanelVisible = false;
	}
	/// <summary>
	/// Acts only while the hide fade is running. It stops the fade, hides the name, and leaves its
	/// alpha animation disabled.
	/// </summary>
	private void StopNameAnimation() {
		if (null == hideCoroutine)
		{
			return;
		}
		StopCoroutine(hideCoroutine);
		hideCoroutine = null;
		if (null == nameParent)
		{
			return;
		}
		AnimationCanvasGroupAlpha animationCanvasGroupAlpha = nameParent.GetComponent<AnimationCanvasGroupAlpha>();
		nameParent.SetActive(false);
		if (null != animationCanvasGroupAlpha)
		{
			animationCanvasGroupAlpha.enabled = false;
		}
	}
	/// <summary>
	/// With no current skin key nothing changes. Otherwise the mapping is removed and the reset and
	/// currency info buttons are refreshed.
	/// </summary>
	private void ApplySuperMappingForCurrentCharacter() {
		if (GetCurrentSkinKey().Length == 0)
		{
			return;
		}
		RemoveSuperMappingForCurrentCharacter();
		RefreshExtraResetButton();
		RefreshCurrencyInfoButton();
	}
	private void HideAndClearObjectAlt(ref GameObject target) {
		if (null != target)
		{
			target.SetActive(false);
			target = null;
		}
	}
	private void StopLookSelectionRoutine() {
		if (null != pendingCoroutine)
		{
			StopCoroutine(pendingCoroutine);
			pendingCoroutine = null;
		}
	}
	private void StopNotificationRoutine() {
		if (null != delayedRoutine)
		{
			StopCoroutine(delayedRoutine);
			delayedRoutine = null;
		}
	}
	private void ClearCustomFaderIfReady() {
		if (defaultHeader.HasCustomFader())
		{
			CommonUserInterface.Instance.GetFader().SetCustomFader(null, null);
		}
	}
	private void OnLoungeEnterHook() {
	}
	/// <summary>
	/// Runs only when the lounge is the top screen and the name is showing. A name that is already
	/// nearly transparent (alpha below 0.05) is hidden at once with its animation re-enabled.
	/// Otherwise the name fades out over half its animation time, or over ThreeEighthsAlpha when it
	/// has no animation. Any running hide fade is stopped first so two fades never overlap.
	/// </summary>
	private void ShowNameParentIfVisible() {
		if (ScreenStack.PeekScreen() != UiScreenId.screenLounge)
		{
			return;
		}
		if (null == nameParent || !nameParent.activeSelf)
		{
			return;
		}
		CanvasGroup canvasGroup = nameParent.GetComponent<CanvasGroup>();
		AnimationCanvasGroupAlpha animationCanvasGroupAlpha = nameParent.GetComponent<AnimationCanvasGroupAlpha>();
		if (null != animationCanvasGroupAlpha)
		{
			animationCanvasGroupAlpha.enabled = false;
		}
		if (null == canvasGroup || canvasGroup.alpha < 0.05f)
		{
			nameParent.SetActive(false);
			if (null != animationCanvasGroupAlpha)
			{
				animationCanvasGroupAlpha.enabled = true;
			}
			return;
		}
		if (null != hideCoroutine)
		{
			StopCoroutine(hideCoroutine);
		}
		float timerOut = ThreeEighthsAlpha;
		if (null != animationCanvasGroupAlpha)
		{
			timerOut = animationCanvasGroupAlpha.animationTime * 0.5f;
		}
		hideCoroutine = StartCoroutine(EntranceFadeRoutine(canvasGroup, animationCanvasGroupAlpha, timerOut));
	}
	public void OnLoungeDualPaymentCurrencyClick() {
		// pendingLookIndex is cleared before the unlock starts, so the dual-payment choice is used
		// only once.
		int chosenCostIndexOld = pendingLookIndex;
		pendingLookIndex = -1;
		RequestCharacterUnlock(chosenCostIndexOld);
	}
	private void OpenGamePasses() {
		SubscriptionUpsellTracker.LogPendingUpsell();
		CommonUserInterface.Instance.ShowGamePasses();
	}
	private void HideNameParentFromScreen() {
		if (ScreenStack.PeekScreen() != UiScreenId.screenLounge)
		{
			return;
		}
		RefreshShopButton(false);
	}
	/// <summary>
	/// Shows a notification only when the panel, the resolved text and the "TextTitle" label all
	/// exist. The label lookup is cached in tempNameText after the first success. The header and
	/// the name are hidden first so they do not overlap the notification.
	/// </summary>
	private void ShowExtraNotification(string notificationKey) {
		try
		{
			if (null == loungeExtraNotificationGeneric)
			{
				return;
			}
			string notificationText = GetCachedStringOrFallback(notificationKey);
			if (notificationText == null)
			{
				return;
			}
			if (null == tempNameText)
			{
				Transform textTitleParent = loungeExtraNotificationGeneric.transform.Find("TextTitle");
				if (null != textTitleParent)
				{
					tempNameText = textTitleParent.GetComponent<TextMeshProUGUI>();
				}
			}
			if (null == tempNameText)
			{
				return;
			}
			if (null != storyInterfaceHeaderManager && storyInterfaceHeaderManager.IsShowingOrVisible())
			{
				storyInterfaceHeaderManager.Hide();
			}
			ShowNameParentIfVisible();
			// Deactivating before activating makes the panel go through enable again even when it
			// is already visible.
			loungeExtraNotificationGeneric.SetActive(false);
			tempNameText.SetText(notificationText, true);
			loungeExtraNotificationGeneric.SetActive(true);
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
	}
	private void FadeOutAndCloseLounge() {
		StopNameAnimation();
		RefreshEnvironment();
		RebuildLoungeChoices();
		CommonUserInterface.GetOrFindInstance().GetFader().FadeOut(ClearCustomFaderIfReady);
	}
	/// <summary>
	/// Waits one frame, then polls until the backend is no longer busy, then resets the view,
	/// refreshes the top screen and fades back in.
	/// </summary>
	private IEnumerator ExtendedChoiceRoutine() {
		yield return new WaitForEndOfFrame();
		while (BackendOperationsManager.Instance2.IsBusy())
		{
			yield return null;
		}
		RebuildExtendedChoice();
		ScreenStack.Instance.RefreshTopScreen();
		CommonUserInterface.GetOrFindInstance().GetFader().FadeIn();
		yield break;
	}
	private IEnumerator DelayedNotificationRoutine(string notificationKey, float delay) {
		yield return new WaitForSeconds(delay);
		ShowExtraNotification(notificationKey);
	}
	public void OnSettingsClick() {
		// When the SDK is already initialized, settings open directly. Otherwise
		// SettingsOpenRoutine fades out and initializes the SDK first.
		if (FacebookManager.Instance.IsFacebookManagerInitialized())
		{
			CommonUserInterface.Instance.ShowSettings(false, defaultHeader.enablePostEffects, false);
		}
		else
		{
			StartCoroutine(SettingsOpenRoutine());
		}
	}
	/// <summary>
	/// An index outside the catalog, or having no catalog, only clears premiumChoiceIndex.
	/// </summary>
	private void ApplySelectedLook(int lookIndex) {
		if (lookIndex < 0 || catalog == null || lookIndex >= catalog.Skins.Count)
		{
			premiumChoiceIndex = -1;
			return;
		}
		SessionState selectedSkin = catalog.Skins[lookIndex];
		// The previous skin is read before the new one is written, so its animation packs can be
		// released afterwards.
		string previousSkin = Account.Instance2.ResolveCurrentStory().Body.LookupValue(catalog.NpcName);
		Account.Instance2.ResolveCurrentStory().Body.SetLookup(catalog.NpcName, selectedSkin.PrimaryLabel);
		Account.Instance2.SaveAll();
		for (int i = 0; i < AssetsManager.Instance2.storyAssets.Count; i++)
		{
			AssetsManager.Instance2.storyAssets[i].PromoteLoungeNpcAssetToChapterLifetime(selectedSkin.PrimaryLabel);
			// Releasing is skipped when there was no previous skin or the same skin is picked
			// again, because releasing it then would drop assets that were just promoted.
			if (null != previousSkin && previousSkin.Length > 0 && !previousSkin.Equals(selectedSkin.PrimaryLabel))
			{
				AssetsManager.Instance2.storyAssets[i].ReleaseSuperMappedLookNpcAnimationPacks(previousSkin);
			}
		}
		premiumChoiceIndex = -1;
		awaitingAutoBuy = false;
		// The applied notice is shown after a 0.5 s delay.
		StartDelayedAction("loungeskinapplied", 0.5f);
		RefreshExtraResetButton();
		RefreshCurrencyInfoButton();
	}
	/// <summary>
	/// Rebuilds the look carousel from the current catalog. Any existing carousel is destroyed
	/// before the early return, so a catalog with no skins leaves none on screen.
	/// </summary>
	private void RebuildExtendedChoice() {
		UpdateLoungeName();
		if (null != activeChoiceExtended)
		{
			Destroy(activeChoiceExtended.gameObject);
			activeChoiceExtended = null;
		}
		if (null == extendedChoicePrefab || catalog == null || catalog.Skins.Count == 0)
		{
			return;
		}
		choiceOwnership = new StoryStepChoiceMeta(ConstructChoiceMeta());
		ApplyChoicePrices(choiceOwnership);
		choiceIndexList = null;
		if (null != choiceOwnership.Costs)
		{
			choiceIndexList = new List<int>(choiceOwnership.Costs);
		}
		loungeDataCache = new StoryChoiceList(GetVisibleChoiceCount());
		loungeDataCache.ChoiceSource = choiceOwnership;
		loungeDataCache.UpdateAllChoiceLabelsRaw();
		string applyLabel = LocalizationManager2.Instance.GetLocalizedText("loungeapplybtn");
		// Fills a 32-slot per-language label array with the apply label at index 0 and at the
		// selected language's index.
		string[] applyLabels = new string[32];
		applyLabels[(int) LanguageManager.Instance.GetSelectedLanguage()] = applyLabel;
		applyLabels[0] = applyLabel;
		FillEmptyStrings(applyLabels);
		for (int i=0; i<loungeDataCache.Choices.Count; i++)
		{
			// Each choice gets its own shallow copy of the array instead of sharing one instance.
			loungeDataCache.Choices[i].Rows = (string[]) applyLabels.Clone();
		}
		FillEmptyStrings(choiceOwnership.Titles);
		List<AssetStoryNpc> storyNpcs = new List<AssetStoryNpc>();
		for (int i = 0; i < GetVisibleChoiceCount(); i++)
		{
			AssetStoryNpc storyNpc = AssetLookup.FindStoryNpc(catalog.Skins[i].PrimaryLabel, "");
			if (null != storyNpc)
			{
				storyNpcs.Add(storyNpc);
			}
		}
		GameObject extendedChoiceObject = Instantiate(extendedChoicePrefab);
		extendedChoiceObject.transform.SetParent(extendedChoicePivot.transform, false);
		SetLayerRecursively(extendedChoiceObject, extendedChoicePivot.layer);
		extendedChoicePivot.transform.SetAsFirstSibling();
		activeChoiceExtended = extendedChoiceObject.GetComponent<ChoiceExtendedManager>();
		SetupLoungeTitleTap();
		activeChoiceExtended.SetSwipeToBrowseHostGate(CanSwipeToBrowse);
		activeChoiceExtended.SetLoungeShopCostDisplacement(loungeShopCostDisplacement);
		activeChoiceExtended.SetLoungeShopButtonSprites(loungeShopButtonSprite, loungeShopButtonPressedSprite);
		isExtraPanelVisible = true;
		activeChoiceExtended.SetLoungeSingleLookTitleExpand(ExtendedChoiceSpacing);
		activeChoiceExtended.SetLoungeLookPreview(true);
		string currentSkinKey = GetCurrentSkinKey();
		int initialChoiceIndex = -1;
		// The starting look is chosen in order: a pending look, which is used once and then
		// cleared; then the skin currently worn; then the default index. An index of -1 at the end
		// leaves the carousel's own default in place.
		if (pendingLoungeLook != null && pendingLoungeLook.Length > 0)
		{
			for (int i = 0; i < GetVisibleChoiceCount(); i++)
			{
				if (pendingLoungeLook.Equals(catalog.Skins[i].PrimaryLabel))
				{
					initialChoiceIndex = i;
					break;
				}
			}
			pendingLoungeLook = null;
		}
		if (initialChoiceIndex < 0 && currentSkinKey.Length > 0)
		{
			for (int i = 0; i < GetVisibleChoiceCount(); i++)
			{
				if (currentSkinKey.Equals(catalog.Skins[i].PrimaryLabel))
				{
					initialChoiceIndex = i;
					break;
				}
			}
		}
		if (initialChoiceIndex < 0)
		{
			initialChoiceIndex = FindIndexHandlerOfLookCurrentlySelectedInLounge();
		}
		if (initialChoiceIndex >= 0)
		{
			activeChoiceExtended.SetInitialChoiceByRemappedIndex(initialChoiceIndex);
		}
		activeChoiceExtended.Initialize(loungeDataCache, Account.Instance2.ResolveCurrentStory(), null, storyNpcs, null);
		// Locked skins are passed in so the carousel can apply its premium info rules to them.
		List<int> premiumDisabled = new List<int>();
		for (int i = 0; i < GetVisibleChoiceCount(); i++)
		{
			if (catalog.Skins[i].IsLocked)
			{
				premiumDisabled.Add(i);
			}
		}
		activeChoiceExtended.SetLoungePremiumInfoVisibilityRules(premiumDisabled);
	}
	private bool IsPremiumChoicePurchased(int choiceIndex) {
		try
		{
			// An index out of range, missing data or an exception all count as not purchased.
			if (choiceOwnership == null || choiceOwnership.ChoiceOptions == null || choiceIndex < 0 || choiceIndex >= choiceOwnership.ChoiceOptions.Count)
			{
				return false;
			}
			return SceneStoryManager.PremiumChoicePurchased(choiceOwnership.ChoiceOptions[choiceIndex], choiceOwnership.HasAvatarAssets, choiceOwnership.IgnoredEventId);
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
		return false;
	}
	private void LeaveLoungeScreen() {
		EventDispatcher.Instance.Dispatch(onLoungeScreenLeft, 0f);
		StartCoroutine(RunLoungeSequence());
		StartCoroutine(HideLoungeRoutine());
	}
	/// <summary>
	/// Hides the extra panel. A panel that is inactive or already transparent skips the tween.
	/// DOKill stops any earlier tween on the group, then it fades to 0 over ThreeEighthsAlpha after
	/// a QuarterAlpha delay and is deactivated when the fade completes.
	/// </summary>
	private void FadeOutExtraPanel() {
		try
		{
			if (null == loungeExtra || !loungeExtra.activeSelf)
			{
				return;
			}
			StopLookSelectionRoutine();
			HideExtraNotification();
			BlockRaycastsIfAny(false);
			if (null == buttonCanvasGroup)
			{
				buttonCanvasGroup = loungeExtra.GetComponent<CanvasGroup>();
			}
			if (null == buttonCanvasGroup || buttonCanvasGroup.alpha <= 0.01f)
			{
				DeactivateLoungeExtra();
				return;
			}
			buttonCanvasGroup.DOKill();
			buttonCanvasGroup.DOFade(0.0f, ThreeEighthsAlpha).SetDelay(QuarterAlpha).SetEase(Ease.Linear)
			.OnComplete(DeactivateLoungeExtra);
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
	}
	/// <summary>
	/// Suspend must run before the shop opens. RestoreAfterPurchasing reverses it when the lounge
	/// is on top again.
	/// </summary>
	public void OnLoungeShopOrCurrencyInfoClickPart2() {
		SuspendLoungeForPurchasing();
		CommonUserInterface.Instance.GetPurchasingViewManager().SetResourcesFilter(CurrencyType2.hardCurrency);
		CommonUserInterface.Instance.GetPurchasingViewManager().Show(false);
	}
	/// <summary>
	/// A character's own wardrobe index is used when it is 0 or more. Otherwise the current story's
	/// index is used.
	/// </summary>
	private int GetCharacterCurrencyId(LoungeCharacter character) {
		if (character != null && character.WardrobeIndex >= 0)
		{
			return character.WardrobeIndex;
		}
		return Account.Instance2.ResolveCurrentStory().Body.WardrobeIndex;
	}
	public void OnLoungeDualPaymentIapClick() {
		int chosenCostIndexOld = pendingLookIndex;
		pendingLookIndex = -1;
		// Setting isPendingPurchase makes IsLookUnlockable accept unlocked looks during this
		// purchase.
		isPendingPurchase = true;
		isChoiceLocked = false;
		PurchaseLoungeSkin(chosenCostIndexOld);
	}
	/// <summary>
	/// Passed to the carousel as a gate and checked on each swipe. Browsing needs the lounge on
	/// top, nothing busy or auto-buying, a catalog and a clear popup semaphore.
	/// </summary>
	private bool CanSwipeToBrowse() {
		return ScreenStack.PeekScreen() == UiScreenId.screenLounge &&
			       !isBusy &&
			       !awaitingAutoBuy &&
			       catalog != null &&
			       SemaphoreManager.GreenLight(UiResetScope.popups);
	}
	private void ShowSpecialCurrencyPopup(string textKey) {
		CommonUserInterface.Instance.ShowGenericPopup(
			LocalizationManager2.Instance.GetLocalizedText("importanttitle"),
			GetLocalizedOrFallback(textKey, "specialcurrencyoptionna"),
			LocalizationManager2.Instance.GetLocalizedText("ok"),
			UiScreenId.popupEnergyHint,
			0f,
			28);
	}
	public void OnLoungeNotEnoughDiamondsGetMore2() {
		SuspendLoungeForPurchasing();
		CommonUserInterface.Instance.GetPurchasingViewManager().SetResourcesFilter(CurrencyType2.hardCurrency);
		CommonUserInterface.Instance.GetPurchasingViewManager().Show(true);
	}
	/// <summary>
	/// Does nothing unless the lounge is on top and a suspend is pending. The flag is cleared
	/// first, so a second call does nothing. Cameras and canvases are re-enabled and the caches
	/// emptied, the passes screen reopens if requested, and a pending auto-buy forces a basic sync.
	/// </summary>
	private void RestoreAfterPurchasing() {
		if (ScreenStack.PeekScreen() != UiScreenId.screenLounge)
		{
			return;
		}
		if (!isLoungeTransitioning)
		{
			return;
		}
		isLoungeTransitioning = false;
		for (int i=0; i<cachedCameras.Count; i++)
		{
			if (null != cachedCameras[i])
			{
				cachedCameras[i].gameObject.SetActive(true);
			}
		}
		cachedCameras.Clear();
		for (int i = 0; i < cachedCanvases.Count; i++)
		{
			if (null != cachedCanvases[i])
			{
				cachedCanvases[i].enabled = true;
			}
		}
		cachedCanvases.Clear();
		if (null != storyInterfaceHeaderManager)
		{
			storyInterfaceHeaderManager.ResumeEvents();
		}
		ClearHeaderCurrenciesText();
		if (PassesItem.reopenOnPurchasingScreenLeft)
		{
			CommonUserInterface.Instance.ShowGamePasses();
		}
		if (awaitingAutoBuy)
		{
			ApplicationFocusManager.Instance.ForceBasicSync();
		}
	}
	/// <summary>
	/// Returns true only when the first key exists, the stored "wind" integer is 0 and the tuning
	/// flag is on. Without the key, showPreview stays 1 and the result is false.
	/// </summary>
	private bool ShouldShowMissingPreview() {
		int showPreview = 1;
		if (PlayerPrefs.HasKey("OnMissingPreview2CdnFailed"))
		{
			showPreview = PlayerPrefs.GetInt("wind");
		}
		else
		{
			showPreview = 1;
		}
		return showPreview == 0 && DisplayTuning.IsEnabledFlagF();
	}
	/// <summary>
	/// Static, so the loaded flag is shared by every lounge instance.
	/// </summary>
	public static void SetLoungeActive(bool active) {
		isLoungeNpcLoaded = active;
	}
}
