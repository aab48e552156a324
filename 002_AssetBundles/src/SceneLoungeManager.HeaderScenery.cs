/*
 * Drives the lounge screen. It swaps in a trimmed copy of the story header and parents scenery
 * prefabs under wardrobe pivots. It fades the shop button and extra panel in and out. A tap on a
 * premium look leads to one of three things: selecting it, forcing a sync, or buying it with
 * currency. Purchase results come back through popup-hide callbacks, which either mark the look
 * owned or show an error or not-enough-currency popup. Static pending fields hold lounge entry
 * state across instances, and unloading clears them and restores the story's borrowed transition
 * effects.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using System;
using SimpleJSON;

public partial class SceneLoungeManager : MonoBehaviour
{
	/// <summary>
	/// Passed as the first argument to the card lookup and card creation calls; stays -1 until set.
	/// </summary>
	public int loungeAnthologyIndex = -1;

	public Vector2 loungeExtraDisplacement = new Vector2(16f, 32f);
	public float loungeExtraNarrowOffsetX = 16f;
	public float loungeExtraNarrowDownscale = 0.92f;
	public Vector2 loungeShopCostDisplacement = new Vector2(84f, 0f);

	public static string onLoungeScreenLeft = "OnLoungeScreenLeft";
	public static int unlockNpcSkinResult = 0;
	public static int unlockNpcSkinError = 0;

	// Variables
	string savedAnimationKey = "";
	/// <summary>
	/// Together with savedAnimationKey, holds the story's transition effect names while the lounge
	/// borrows the transition asset; UnloadLoungeEnvironment writes them back and then resets both
	/// to empty.
	/// </summary>
	string savedAnimationName = "";
	List<LoungeCharacter> characterList = new List<LoungeCharacter>();
	/// <summary>
	/// Wardrobe indices that have received scenery through SetLoungeEnvironment; each index is
	/// stored at most once.
	/// </summary>
	List<int> placedEnvironmentIndices = new List<int>();
	List<Canvas> cachedCanvases = new List<Canvas>();
	List<Camera> cachedCameras = new List<Camera>();
	[System.NonSerialized]
	float currentScale = 1f;
	[System.NonSerialized]
	Vector2 lastTouchPosition = Vector2.zero;

	int lastSwipeFrame = -1;
	/// <summary>
	/// Index into catalog.Looks of the look being bought, or -1 for none. It is set before a
	/// forced sync and read by the unlock-result popup callback.
	/// </summary>
	int premiumChoiceIndex = -1;
	string lastLookKey = "";
	/// <summary>
	/// Set from the chosen look's TargetSlot when a tap triggers a forced sync.
	/// </summary>
	int pendingAssetIndex = -1;
	int pendingLookIndex = -1;

	[System.NonSerialized]
	Vector3 initialShopPosition = Vector3.zero;
	[System.NonSerialized]
	Vector3 initialCostPosition = Vector3.zero;

	/// <summary>
	/// Static, so they outlive a single SceneLoungeManager instance; UnloadLoungeEnvironment resets
	/// all five.
	/// </summary>
	static string pendingLoungeCharacter = null;
	static string pendingLoungeLook = null;
	static bool isLoungeEntryPending = false;
	static bool isLoungeLookApplied = false;
	static bool isLoungeNpcLoaded = false;

	/// <summary>
	/// Uses the canvas camera only for non-overlay canvases, because RectangleContainsScreenPoint
	/// expects a null camera for overlay canvases. A missing, inactive, hidden or header-covered
	/// button never counts as hit. A missing RectTransform or any exception counts as a hit.
	/// </summary>
	bool IsScreenPointOverShopButton(Vector2 screenPoint) {

		try {
			if (loungeShopButton == null || loungeShopButton.activeInHierarchy == false || isShopButtonVisible == false || isHeaderShowing) {
				return false;
			}

			RectTransform shopButtonRect = loungeShopButton.GetComponent <RectTransform>();

			if (shopButtonRect == null) {
				return true;
			}

			Canvas shopButtonCanvas = loungeShopButton.GetComponentInParent <Canvas>();
			Camera shopButtonCamera = shopButtonCanvas != null && shopButtonCanvas.renderMode != RenderMode.ScreenSpaceOverlay ? shopButtonCanvas.worldCamera : null;

			return RectTransformUtility.RectangleContainsScreenPoint(shopButtonRect, screenPoint, shopButtonCamera);
		} catch (Exception exception) {
			GameUtils.LogExceptionWithPrefix(exception);
			return true;
		}
	}

	/// <summary>
	/// Caches loungeExtra's CanvasGroup in buttonCanvasGroup on first use, then sets its raycast
	/// blocking; does nothing when either is missing.
	/// </summary>
	void BlockRaycastsIfAny(bool blocksRaycasts) {
		
		try {
			if (loungeExtra == null) {
				return;
			}

			if (buttonCanvasGroup == null) {
				buttonCanvasGroup = loungeExtra.GetComponent <CanvasGroup>();
			}

			if (buttonCanvasGroup == null) {
				return;
			}

			buttonCanvasGroup.blocksRaycasts = blocksRaycasts;
		} catch (Exception exception) {
		
			GameUtils.LogException3(exception);
		}
	}

	/// <summary>
	/// Walks the save's LobbyAssetIds list from last to first and returns the first visible choice
	/// whose PrimaryLabel equals an entry, so later entries win. Example: entries [A, B] with
	/// visible choices [B, A] check B first and return 0. Only the first GetVisibleChoiceCount
	/// choices are tried; missing data, no match or an exception give -1.
	/// </summary>
	int FindIndexHandlerOfLookCurrentlySelectedInLounge() {

		try {
			StorySaveData currentSave = Account.Instance2.ResolveCurrentStory();

			if (currentSave == null || (object) currentSave.Body.LobbyAssetIds == null || catalog == null) {
				return -1;
			}

			int numberOfVisibleChoices = GetVisibleChoiceCount();

			for (int lookIndex = currentSave.Body.LobbyAssetIds.Count - 1; lookIndex >= 0; lookIndex--) {

				for (int choiceIndex = 0; choiceIndex < numberOfVisibleChoices; choiceIndex++) {

					if (currentSave.Body.LobbyAssetIds[lookIndex].Equals(catalog.Looks [choiceIndex].PrimaryLabel)) {

						return choiceIndex;
					}
				}
			}
		} catch (Exception exception) {
			GameUtils.LogException3(exception);
		}

		return -1;
	}

	/// <summary>
	/// Only deactivates the object and nulls the caller's reference through ref; nothing is
	/// destroyed, and a null reference is left alone.
	/// </summary>
	void DestroyGameObjectAndItsChildren(ref GameObject gameObjectRef) {

		if (gameObjectRef != null) {

			gameObjectRef.SetActive(false);

			gameObjectRef = null;
		}
	}

	/// <summary>
	/// Every type other than specialCurrency0 and specialCurrency2, including specialCurrency1,
	/// gets the same default emoji.
	/// </summary>
	static string GetCurrencyEmoji(CurrencyType kind) {

		if (kind == CurrencyType.specialCurrency0) {
			return AppConfig.Asset5EmojiIndex7;
		}

		if (kind == CurrencyType.specialCurrency2) {
			return AppConfig.Asset5EmojiIndex8;
		}

		return AppConfig.Asset5EmojiIndex6;
	}

	/// <summary>
	/// Above 0.85 of the content's flat height, it clears any quiet notification, turns the header
	/// blur on and shows the header at once. Otherwise a visible header is hidden when
	/// IsTouchInside reports the touch is outside it.
	/// </summary>
	void UpdateLoungeHeaderByHolding(float contentFlatHeightFraction, bool areWeTouchingSomething) {

		if (storyInterfaceHeaderManager == null) {
			return;
		}

		if (contentFlatHeightFraction > 0.85f) {

			ForceDestroyPopupGenericAndChildren();
			BlurHeaderAndItsBackgrounds();

			storyInterfaceHeaderManager.Show(0f);

			return;
		}

		if (storyInterfaceHeaderManager.IsVisible() == true && storyInterfaceHeaderManager.IsTouchInside(areWeTouchingSomething) == false) {
		
			storyInterfaceHeaderManager.Hide();
		}
	}

	/// <summary>
	/// Ignored unless the lounge is on top and no purchase is busy. The purchase manager is
	/// initialized before the fader covers the screen, and the flow continues in
	/// OnLoungeShopOrCurrencyInfoClickPart2 once FadeIn completes.
	/// </summary>
	void OnLoungeShopOrCurrencyInfoClick() {

		if (ScreenStack.PeekScreen() != UiScreenId.screenLounge) {
			return;
		}

		if (isBusy) {
			return;
		}

		PurchaseManagerBridge.Instance.GetPurchaseManager().Initialize();

		if (storyInterfaceHeaderManager != null) {
			storyInterfaceHeaderManager.Hide();
		}

		CommonUserInterface.Instance.GetFader().FadeIn(OnLoungeShopOrCurrencyInfoClickPart2);
	}

	/// <summary>
	/// Returns 0, 1 or 2 for the three special currencies in that order, and -1 for any other type.
	/// </summary>
	static int FindSpecialCurrencyIndex(CurrencyType kind) {

		if (kind == CurrencyType.specialCurrency0) {
			return 0;

		} else if (kind == CurrencyType.specialCurrency1) {

			return 1;

		} else if (kind == CurrencyType.specialCurrency2) {
		
			return 2;

		} else {

			return -1;
		}
	}

	/// <summary>
	/// Null, empty and any text ending in "_not_found" all count as missing: the key is logged and
	/// null is returned, so the widget stays hidden.
	/// </summary>
	string GetCachedStringOrFallback(string key) {
		
		string value = LocalizationManager2.Instance.GetLocalizedText(key);

		if (value == null || value.Length == 0 || value.EndsWith("_not_found")) {
			GameUtils.LogDebugIfEnabled("[Lounge] info text key missing, widget stays hidden: " + key);
			return null;
		}

		return value;
	}

	/// <summary>
	/// Completion callback for the fade-out in RefreshLoungeAndFadeOut; it clears the custom fader
	/// only when defaultHeader.HasFaderSettingsNotOne reports true.
	/// </summary>
	void FadeOut() {

		if (defaultHeader.HasFaderSettingsNotOne()) {
			CommonUserInterface.GetOrFindInstance().GetFader().SetCustomFader(null, null);
		}
	}

	/// <summary>
	/// The key stays stored until UnloadLoungeEnvironment clears it.
	/// </summary>
	public static void SetPendingLoungeLook(string alphanumeric32ReferenceKey) {
		pendingLoungeLook = alphanumeric32ReferenceKey;
	}

	/// <summary>
	/// Replaces the scene's header with a fresh instance of the lobby prefab, trying V2 first and
	/// then the older one. The copy gets the same parent and layer, and the scene's own header is
	/// deactivated. Options and stats parents are hidden, and every child named ButtonAvatar is
	/// made non-interactable. Runs at most once, guarded by isHeaderInstantiated.
	/// </summary>
	void InitializeHeaderManagerOnce() {

		// Kept so the catch block can reactivate and restore the scene's header. It also sets the
		// flag in that case, so the swap is not retried.
		StoryInterfaceHeaderManager originalStoryInterfaceHeaderManager = storyInterfaceHeaderManager;

		try {
			// A missing scene header also stops the swap, since its parent and layer are needed
			// for the copy.
			if (isHeaderInstantiated || storyInterfaceHeaderManager == null) {
				return;
			}

			// Instantiate a new header manager

			GameObject storyInterfaceHeaderManagerPrefab = AssetsManager.Instance2.lobbyDataAsset.storyInterfaceHeaderManagerPrefabV2;

			if (storyInterfaceHeaderManagerPrefab == null) {
				storyInterfaceHeaderManagerPrefab = AssetsManager.Instance2.lobbyDataAsset.storyInterfaceHeaderManagerPrefab;
			}

			if (storyInterfaceHeaderManagerPrefab == null) {
				return;
			}

			GameObject globalStoryInterfaceHeaderManager = GameObject.Instantiate(storyInterfaceHeaderManagerPrefab, storyInterfaceHeaderManager.gameObject.transform.parent.transform, false);

			SetLayerRecursively(globalStoryInterfaceHeaderManager, storyInterfaceHeaderManager.gameObject.layer);

			// From here storyInterfaceHeaderManager points at the new copy; an exception after
			// this line is rolled back by the catch block.
			storyInterfaceHeaderManager.gameObject.SetActive(false);

			storyInterfaceHeaderManager = globalStoryInterfaceHeaderManager.GetComponent <StoryInterfaceHeaderManager>();

			storyInterfaceHeaderManager.gamePassInterfaceUndoButtonPrefab = null;

			// Hide some parent objects

			HideAndClearObject(ref storyInterfaceHeaderManager.optionsParent);

			HideAndClearObject(ref storyInterfaceHeaderManager.statsParent);

			HideAndClearObject(ref storyInterfaceHeaderManager.statsParent2);

			// Disable avatar buttons

			Transform[] storyInterfaceHeaderManagerTransforms = globalStoryInterfaceHeaderManager.GetComponentsInChildren <Transform>(true);

			// The true argument includes inactive children, so avatar buttons under the parents
			// hidden above are also disabled.
			for (int i = 0; i < storyInterfaceHeaderManagerTransforms.Length; i++) {

				if (storyInterfaceHeaderManagerTransforms [i].gameObject.name.Equals("ButtonAvatar")) {

					Button button = storyInterfaceHeaderManagerTransforms [i].gameObject.GetComponent <Button> ();

					if (button != null) {

						button.interactable = false;
					}
				}
			}

			// Finished

			isHeaderInstantiated = true;
		} catch (Exception exception) {
			GameUtils.LogException3(exception);

			if (isHeaderInstantiated == false && originalStoryInterfaceHeaderManager != null) {
				originalStoryInterfaceHeaderManager.gameObject.SetActive(true);
				storyInterfaceHeaderManager = originalStoryInterfaceHeaderManager;
				isHeaderInstantiated = true;
			}
		}
	}

	/// <summary>
	/// Finds the profile whose sprite matches packSprite with all spaces ignored, and returns its
	/// oid with spaces removed. Example: "Lounge Guy 01" matches a profile sprite "LoungeGuy01",
	/// and an oid "a1 b2" becomes "a1b2". The first matching profile decides: a missing or blank
	/// oid there returns null without trying later profiles.
	/// </summary>
	public static string GetLoungeCharacterOidForSprite(string packSprite) {
		try {
			if (packSprite == null || AssetsManager.Instance2 == null || AssetsManager.Instance2.profileDataAsset == null) {
				return null;
			}

			JSONArray profiles = AssetsManager.Instance2.profileDataAsset.LoadTopMatchBalance();

			if (profiles == null) {
				return null;
			}

			string normalizedSprite = packSprite.Replace(" ", "");

			for (int i = 0; i < profiles.Count; i++) {
				JSONObject profile = profiles [i].AsObject;
				string profileSprite = (string) profile ["sprite"];

				if (profileSprite == null || profileSprite.Replace(" ", "").Equals(normalizedSprite) == false) {
					continue;
				}

				string oid = (string) profile ["oid"];

				if (oid == null || oid.Replace(" ", "").Length == 0) {
					return null;
				}

				return oid.Replace(" ", "");
			}
		} catch (Exception exception) {
			GameUtils.LogException3(exception);
		}

		return null;
	}
		
	/// <summary>
	/// When no hide coroutine is running, nothing happens, not even hiding the name. Otherwise it
	/// stops the coroutine, hides nameParent and re-enables its AnimationCanvasGroupAlpha.
	/// </summary>
	void StopNpcNameHideCoroutine() {
		if (hideCoroutine == null) {
			return;
		}

		StopCoroutine(hideCoroutine);
		hideCoroutine = null;

		if (nameParent == null) {
			return;
		}

		AnimationCanvasGroupAlpha nameFader = nameParent.GetComponent <AnimationCanvasGroupAlpha>();
		nameParent.SetActive(false);

		if (nameFader != null) {
			nameFader.enabled = true;
		}
	}

	/// <summary>
	/// iapOnly counts along with the three special currencies; every other type returns false.
	/// </summary>
	static bool ShowsCurrencyInPrice(CurrencyType kind) {
	
		return kind == CurrencyType.specialCurrency0 || kind == CurrencyType.specialCurrency1 || kind == CurrencyType.specialCurrency2 || kind == CurrencyType.iapOnly;
	}

	/// <summary>
	/// Popup-hide callback after a look unlock; it always clears isBusy and the connecting
	/// animation first. If the SceneStoryManager flag checked first reads 1, the pending choice is
	/// dropped. A non-negative backend result marks the look free, applies it, zeroes its cost and
	/// refreshes the choice widget. A negative result opens the not-enough-currency popup.
	/// </summary>
	void OnLoungeCharacterUnlockResultPopupHideButDiamondsRemain() {
		
		isBusy = false;

		CommonUserInterface.Instance.HideConnectingAnimation();

		// True only for a successful result with an in-range premiumChoiceIndex; the header is
		// re-shown only when this is false.
		bool shouldKeepVisualState = SceneStoryManager.premiumChoiceManInTheMiddleAttack != 1 && SceneStoryManager.premiumChoiceBackendOperationResult >= 0 && catalog != null && premiumChoiceIndex >= 0 && premiumChoiceIndex < catalog.Looks.Count;

		if (storyInterfaceHeaderManager != null && shouldKeepVisualState == false) {

			BlurHeaderAndItsBackgrounds();

			storyInterfaceHeaderManager.Show(0f);
		}

		if (SceneStoryManager.premiumChoiceManInTheMiddleAttack == 1) {

			premiumChoiceIndex = -1;
			return;
		}

		if (SceneStoryManager.premiumChoiceBackendOperationResult >= 0) {

			if (catalog != null && premiumChoiceIndex >= 0 && premiumChoiceIndex < catalog.Looks.Count) {
				string chosenLook = catalog.Looks [premiumChoiceIndex].Description;

				// The look's Description, not its PrimaryLabel, goes into the fallback list; the
				// Contains check keeps duplicates out.
				if (SceneStoryManager.freePremiumChoicesFallback.Contains(chosenLook) == false) {
					SceneStoryManager.freePremiumChoicesFallback.Add(chosenLook);
				}
			}

			int unlockedIndex = premiumChoiceIndex;

			EventDispatcher.Instance.Dispatch(onLoungePremiumChoiceExecutedHardBased, 0f);

			ApplySelectedLook(unlockedIndex);

			// Zeroes the stored cost for this index only when it falls inside the Costs list.
			if (unlockedIndex >= 0 && choiceOwnership != null && choiceOwnership.Costs != null && unlockedIndex < choiceOwnership.Costs.Count) {
				choiceOwnership.Costs [unlockedIndex] = 0;
			}

			if (unlockedIndex >= 0 && activeChoiceExtended != null) {
				activeChoiceExtended.RefreshPremiumChoiceOwnedState(unlockedIndex);
				activeChoiceExtended.RefreshShopCostDisplays();
				activeChoiceExtended.PlayLoungeChoiceConfirmedEffects(true);
			}

		} else {
			premiumChoiceIndex = -1;
		
			// The negative backend result is passed to ShowDiamonds. Yes leads to
			// OnLoungeNotEnoughDiamondsGetMore, and the other choice leads to
			// OnLoungeNotEnoughDiamondsDecline.
			CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("holdontitle"), LocalizationManager2.Instance.GetLocalizedText("nomorediamonds"), LocalizationManager2.Instance.GetLocalizedText("yes"), OnLoungeNotEnoughDiamondsGetMore, OnLoungeNotEnoughDiamondsDecline, UiScreenId.popupNotEnoughHardCurrency, 0f, 28).ShowDiamonds(SceneStoryManager.premiumChoiceBackendOperationResult);
		}
	}

	/// <summary>
	/// The custom fader is set only when the setting at loungeCustomFaderIndex exists, the platform
	/// flag is off and the device tier is not low-end; otherwise the current fader is used.
	/// CloseLounge2 runs once the fade-in completes.
	/// </summary>
	void CloseLoungeWithCustomFader() {

		if (defaultHeader.LookUpFaderSetting(loungeCustomFaderIndex) != null && PlatformChecks.IsDisabledFlag() == false && PlatformChecks.GetCurrentTier() != DeviceTier.lowEnd) {
			CommonUserInterface.Instance.GetFader().SetCustomFader(AssetLookup.FindCustomFader(defaultHeader.LookUpFaderSetting(loungeCustomFaderIndex).assetIndex), defaultHeader.LookUpFaderSetting(loungeCustomFaderIndex));
		}

		CommonUserInterface.Instance.GetFader().FadeIn(CloseLounge2);
	}

	public static bool HasPendingLoungeCharacter() {
		return pendingLoungeCharacter != null;
	}

	/// <summary>
	/// Records the info panel's anchored y on the first call and then always places it at that base
	/// plus loungeInfoOffsetY, so repeated calls don't add up. Example: base 120 and offset -30
	/// give 90 on every call.
	/// </summary>
	void ApplyHorizontalMobileWidthFit() {

		try {
			if (loungeInfoPanelImage == null) {
				return;
			}

			RectTransform loungeInfoPanelRect = loungeInfoPanelImage.rectTransform;

			if (hasBaseAnchoredY == false) {
				baseAnchoredY = loungeInfoPanelRect.anchoredPosition.y;
				hasBaseAnchoredY = true;
			}

			loungeInfoPanelRect.anchoredPosition = new Vector2(loungeInfoPanelRect.anchoredPosition.x, baseAnchoredY + loungeInfoOffsetY);
		} catch (Exception exception) {
			GameUtils.LogExceptionWithPrefix(exception);
		}
	}

	/// <summary>
	/// Enables the blur component when present, and always tells the render texture pool to blur
	/// the character band, even when loungeHeaderBlur is null.
	/// </summary>
	void BlurHeaderAndItsBackgrounds() {

		if (loungeHeaderBlur != null) {

			loungeHeaderBlur.enabled = true;
		}

		CharacterRenderTexturePool.SetCharacterBandBlur(loungeHeaderBlur, true);
	}

	/// <summary>
	/// Popup-hide callback for a failed unlock. It clears the busy state and re-shows the header,
	/// then opens an error popup with the device id appended in parentheses. Retry calls
	/// OnLoungeUnlockNpcSkinRetry.
	/// </summary>
	void OnLoungeResultPopupHideMajorProgress() {

		isBusy = false;

		CommonUserInterface.Instance.HideConnectingAnimation();

		if (storyInterfaceHeaderManager != null) {
		
			BlurHeaderAndItsBackgrounds();
		
			storyInterfaceHeaderManager.Show(0f);
		}
		CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("app42error") + " (" + Account.Instance2.DeviceId + ")", LocalizationManager2.Instance.GetLocalizedText("retry"), OnLoungeUnlockNpcSkinRetry, UiScreenId.popupBackendError, 0f, 28);
	}

	void InitializeHeaderState() {
	}

	/// <summary>
	/// Returns the catalog entry at the choice widget's viewed remapped index. It returns null when
	/// the widget or catalog is missing or the index lies outside the catalog.
	/// </summary>
	SessionState GetViewedChoice() {

		if (activeChoiceExtended == null || catalog == null) {
			return null;
		}

		int viewedIndex = activeChoiceExtended.GetViewedRemappedChoiceIndex();

		if (viewedIndex < 0 || viewedIndex >= catalog.Looks.Count) {
			return null;
		}

		return catalog.Looks [viewedIndex];
	}

	/// <summary>
	/// Takes ownership of environment, and an invalid wardrobeIndex destroys it at once. Otherwise
	/// it is reparented without keeping world position, given the pivot's layer and activated. Each
	/// renderer's sortingOrder is clamped to at least 0 and then raised by 6. Example: orders -3, 0
	/// and 2 become 6, 6 and 8, so scenery never sorts below 6.
	/// </summary>
	public void SetLoungeEnvironment(int wardrobeIndex, GameObject environment) {

		if (defaultEnvironmentCustomWardrobe == null || wardrobeIndex < 0 || wardrobeIndex >= defaultEnvironmentCustomWardrobe.Count) {
		
			GameUtils.LogDebugIfOn("SceneLoungeManager.SetLoungeEnvironment(), no wardrobe pivot for index:" + wardrobeIndex.ToString());
			GameObject.Destroy(environment);

			return;
		}

		GameObject wardrobePivotGameObject = defaultEnvironmentCustomWardrobe [wardrobeIndex];

		if (placedEnvironmentIndices.Contains(wardrobeIndex) == false) {
		
			placedEnvironmentIndices.Add(wardrobeIndex);
		}

		environment.transform.SetParent(wardrobePivotGameObject.transform, false);

		SetLayerRecursively(environment, wardrobePivotGameObject.layer);

		environment.SetActive(true);

		Renderer[] environmentRenderers = environment.GetComponentsInChildren <Renderer>(true);

		for (int i = 0; i < environmentRenderers.Length; i++) {

			int originalSortingOrder = environmentRenderers [i].sortingOrder;

			if (originalSortingOrder < 0) {
				originalSortingOrder = 0;
			}

			environmentRenderers [i].sortingOrder = 6 + originalSortingOrder;
		}
	}

	/// <summary>
	/// Looks with a negative Total are ignored. If IsStoryUnlocked(Total) is true, the look is
	/// simply selected. If an auto-buy or purchase confirm is awaited, the tap records the choice
	/// and TargetSlot, sets awaitingAutoBuy, clears the confirm and forces a basic sync. It returns
	/// early if asset, backend or connection work is running. Otherwise PurchaseLoungeSkin starts a
	/// purchase.
	/// </summary>
	void ProcessLikeHandlePremiumChoiceTap(int choiceIndex) {

		if (choiceIndex < 0 || catalog == null || choiceIndex >= catalog.Looks.Count) {
			return;
		}

		SessionState chosen = catalog.Looks [choiceIndex];

		if (chosen.Total < 0) {
			
			GameUtils.LogDebugIfEnabled("[Lounge] IAP shop look without a rarity (rar), purchase ignored: " + chosen.PrimaryLabel);

			return;
		}

		if (Account.Instance2.IsStoryUnlocked(chosen.Total) == true) {

			BeginLookSelection(choiceIndex);
			return;
		}

		if (awaitingAutoBuy == true || awaitingPurchaseConfirm == true) {

			if (AssetsManager.Instance2.IsBusy() == true || App42Manager.Instance.IsBusy() == true || CommonUserInterface.Instance.ConnectionAnimationEnabled() == true) {

				return;
			}

			premiumChoiceIndex = choiceIndex;

			pendingAssetIndex = chosen.TargetSlot;

			awaitingAutoBuy = true;
			awaitingPurchaseConfirm = false;
			isForceSyncRequested = true;
			ApplicationFocusManager.Instance.ForceBasicSync();

			return;
		}

		PurchaseLoungeSkin(choiceIndex);
	}

	/// <summary>
	/// Once the header hides, the shop button fades back in with no delay, if it is meant to be
	/// visible.
	/// </summary>
	void OnLoungeHeaderHidden() {

		if (ScreenStack.PeekScreen() != UiScreenId.screenLounge) {
			return;
		}

		isHeaderShowing = false;

		if (isShopButtonVisible) {
			FadeInShopButton(0f);
		}
	}

	/// <summary>
	/// Tears down the lounge. It hides the notification and name animation, turns off the extra
	/// panel and blur, and clears loaded NPC assets and all static pending state. The story's
	/// transition asset and effect names are restored only while defaultHeader is still the active
	/// asset, so a transition set in the meantime is kept. Content and this object are deactivated
	/// last.
	/// </summary>
	void UnloadLoungeEnvironment() {

		HideExtraNotification();
		StopNameAnimationAndReset();

		if (loungeExtra != null) {

			loungeExtra.SetActive(false);
		}

		if (loungeHeaderBlur != null) {

			loungeHeaderBlur.enabled = false;
		}

		CharacterRenderTexturePool.SetCharacterBandBlur(loungeHeaderBlur, false);

		if (AssetsManager.Instance2 != null && AssetsManager.Instance2.lobbyLoungeNpcAssets != null) {

			AssetsManager.Instance2.lobbyLoungeNpcAssets.Clear();
		}

		pendingLoungeCharacter = null;
		pendingLoungeLook = null;
		isLoungeEntryPending = false;
		isLoungeLookApplied = false;
		isLoungeNpcLoaded = false;

		if (TransitionEffects.DefaultsAsset == defaultHeader) {

			TransitionEffects.DefaultsAsset = pendingHeader;
			TransitionEffects.ChoiceEffectName = savedAnimationKey;
			TransitionEffects.AcknowledgeEffectName = savedAnimationName;
		}

		pendingHeader = null;

		savedAnimationKey = "";
		savedAnimationName = "";

		content.SetActive(false);
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Plays the notification's disappear animation only when it is active in the hierarchy; the
	/// component is cached in notificationComponent after the first lookup.
	/// </summary>
	void ForceDestroyPopupGenericAndChildren() {

		try {
			if (loungeExtraNotificationGeneric == null || loungeExtraNotificationGeneric.activeInHierarchy == false) {
				return;
			}

			if (notificationComponent == null) {
				notificationComponent = loungeExtraNotificationGeneric.GetComponent <QuietNotificationManager>();
			}

			if (notificationComponent != null) {
				notificationComponent.ForceDisappearAnimation();
			}
		} catch (Exception exception) {
			GameUtils.LogException3(exception);
		}
	}

	/// <summary>
	/// Rebuilds scenery and choices while the screen is covered, then fades out with FadeOut as the
	/// completion callback.
	/// </summary>
	void RefreshLoungeAndFadeOut() {

		StopNameAnimation();
		RefreshEnvironment();
		RebuildLoungeChoices();

		CommonUserInterface.GetOrFindInstance().GetFader().FadeOut(FadeOut);
	}

	/// <summary>
	/// Sets the grid's vertical spacing to HiddenOffsetY and its top and bottom padding to -1 and
	/// 2. Horizontal spacing and left and right padding are kept.
	/// </summary>
	void ApplyCompactGridSpacing(GameObject gridObject) {

		if (gridObject == null) {
			return;
		}

		GridLayoutGroup grid = gridObject.GetComponent <GridLayoutGroup>();

		if (grid != null) {
			Vector2 spacing = grid.spacing;
			spacing.y = HiddenOffsetY;
			grid.spacing = spacing;
			grid.padding = new RectOffset(grid.padding.left, grid.padding.right, -1, 2);
		}
	}

	void ReleaseHeaderState() {
	}

	/// <summary>
	/// Acts only when the lounge is on top, nothing is busy or awaiting auto-buy, and the popups
	/// semaphore gives a green light. An existing item from FindLook is reused; otherwise
	/// CreatePreviewLook builds one from the look's fields, passing !IsLocked. The item then goes to
	/// ShowInfoPopup.
	/// </summary>
	void OpenViewedChoiceCard() {

		try {
			if (ScreenStack.PeekScreen() != UiScreenId.screenLounge || isBusy || awaitingAutoBuy) {
				return;
			}

			if (SemaphoreManager.GreenLight(UiResetScope.popups) == false) {
				return;
			}

			SessionState chosen = GetViewedChoice();

			if (chosen == null) {
				return;
			}

			ItemData cardItem = CardRepository.FindLook(loungeAnthologyIndex, chosen.PrimaryLabel);

			if (cardItem == null) {
				cardItem = CardRepository.CreatePreviewLook(loungeAnthologyIndex, catalog.Name, chosen.PrimaryLabel, chosen.Total, !chosen.IsLocked, chosen.Level, chosen.Score, chosen.SelectedSlot, chosen.Priority, chosen.Quantity, chosen.IsEnabled);
			}

			CardRepository.ShowInfoPopup(cardItem);
		} catch (Exception exception) {
		
			GameUtils.LogException3(exception);
		}
	}

	/// <summary>
	/// Stores the current frame in lastSwipeFrame, fades out the extra panel and lets the header
	/// show if TryShow allows it.
	/// </summary>
	void OnLoungeSwipe() {
		
		lastSwipeFrame = UnityEngine.Time.frameCount;

		FadeOutExtraPanel();

		if (storyInterfaceHeaderManager != null) {
			
			storyInterfaceHeaderManager.Show(0f);
		}
	}

	/// <summary>
	/// Same card flow as OpenViewedChoiceCard, but it requires the lounge card screen on top and
	/// SemaphoreManager.NoneVacant for the none scope.
	/// </summary>
	void OpenViewedChoiceCardFromCardScreen() {

		try {
			if (ScreenStack.PeekScreen() != UiScreenId.screenLoungeCard || isBusy || awaitingAutoBuy) {
				return;
			}

			if (SemaphoreManager.GreenLight(UiResetScope.none) == false) {
				return;
			}

			SessionState chosen = GetViewedChoice();

			if (chosen == null) {
				return;
			}

			ItemData cardItem = CardRepository.FindLook(loungeAnthologyIndex, chosen.PrimaryLabel);

			if (cardItem == null) {
				cardItem = CardRepository.CreatePreviewLook(loungeAnthologyIndex, catalog.Name, chosen.PrimaryLabel, chosen.Total, !chosen.IsLocked, chosen.Level, chosen.Score, chosen.SelectedSlot, chosen.Priority, chosen.Quantity, chosen.IsEnabled);
			}

			CardRepository.ShowInfoPopup(cardItem);
		} catch (Exception exception) {
		
			GameUtils.LogException3(exception);
		}
	}

	/// <summary>
	/// Fades the shop button's CanvasGroup to full alpha over 0.5 seconds after delay, and DOKill
	/// first stops any running tween on it. Raycasts come back through DeferredRaycastEnabler only
	/// when the fade completes. Nothing happens if the group or button is missing, the button is
	/// inactive or hidden, or the header is showing.
	/// </summary>
	void FadeInShopButton(float delay = 0f) {

		SceneLoungeManager.DeferredRaycastEnabler raycastEnabler = new SceneLoungeManager.DeferredRaycastEnabler();
		raycastEnabler.canvasGroup = GetShopButtonCanvasGroup();

		if (raycastEnabler.canvasGroup == null || loungeShopButton == null || loungeShopButton.activeSelf == false || isShopButtonVisible == false || isHeaderShowing) {
			return;
		}

		raycastEnabler.canvasGroup.DOKill(false);
		raycastEnabler.canvasGroup.DOFade(1f, 0.5f).SetDelay(delay).SetEase(Ease.Linear).OnComplete(raycastEnabler.EnableRaycastsDeferred);
	}

	/// <summary>
	/// Coins for specialCurrency1 and Tokens for specialCurrency2. Gems for every other type,
	/// including specialCurrency0 and iapOnly.
	/// </summary>
	static SafeCounter GetCurrencyCounter(CurrencyType kind) {
		
		if (kind == CurrencyType.specialCurrency1) {
		
			return Account.Instance2.Coins;

		} else if (kind == CurrencyType.specialCurrency2) {
		
			return Account.Instance2.Tokens;
		
		} else {
		
			return Account.Instance2.Gems;
		}
	}

	/// <summary>
	/// Acts only while the lounge is on top; the shop button fades to QuarterAlpha rather than
	/// fully out.
	/// </summary>
	void HideLoungeOverlays() {

		if (ScreenStack.PeekScreen() != UiScreenId.screenLounge) {
			return;
		}

		HideExtraNotification();
		FadeOutExtraPanel();
		FadeOutShopButton(QuarterAlpha);
	}

}
