/*
 * Covers part of the story scene controller. It adds chat bubbles to the story view, swaps
 * environment and ambient sound at once, shows the exit, shop-offer and snapshot popups, copies
 * chapter choice and Ink state into another save, and checks lounge characters against wardrobes
 * and the shop catalog. Most methods read and write the active story save through
 * Account.Instance2.GetActiveStory2(-1). Per-story resources and flags are torn down by three
 * near-identical reset paths that differ only in a few flags and calls. The coroutine methods
 * return hand-built iterator objects that carry this controller as their owner.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Ink.Runtime;
using DG.Tweening;
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class SceneStoryManager : MonoBehaviour {
	/// <summary>
	/// Each coroutine handle is nulled after stopping, so a later abort or a fresh start never sees
	/// a stale handle. The null guards skip StopCoroutine when nothing was started. After that the
	/// loading, connecting and overlay UI are cleared and the transition counters are reset, so the
	/// scene is left idle.
	/// </summary>
	private void AbortStoryLoad () {
		if (AutoAdvanceCoroutine != null) {
			StopCoroutine (AutoAdvanceCoroutine);
		}
		AutoAdvanceCoroutine = null;
		if (PendingDialogCoroutine != null) {
			StopCoroutine (PendingDialogCoroutine);
		}
		PendingDialogCoroutine = null;
		ResetLoadingAndHidePopup ();
		CommonUserInterface.GetOrFindInstance ().HideConnectingAnimation ();
		ScreenOverlay.PeekLastEntry ().Advance (921f, 0);
		ResetTransitionCounters ();
	}
	private void EnsureStoryAssetsLoaded () {
		// Story flag 22 picks the path. When it is unset, NPC setup runs as a coroutine. When it
		// is set, setup is skipped and achievements are reset and synced instead.
		if (!Account.Instance2.IsStoryFlagSet (22)) {
			StartCoroutine (AchievementTutorialPopupRoutine ());
		} else {
			ResetAchievementAndSync ();
		}
	}
	private void ReleaseUnusedNpcAssets () {
		// Works on a copy of FreeChoiceIds so the merge below leaves the source list untouched
		// until it is cleared at the end.
		List<int> con = new List<int> (FreeChoiceIds);
		// Builds the union of free and purchased ids without duplicates. For example, free [3,5]
		// and purchased [5,8] give [3,5,8], so each bundle is checked and destroyed at most once.
		for (int i = 0; i < PurchasedChoiceIds.Count; i++) {
			if (!con.Contains (PurchasedChoiceIds[i])) {
				con.Add (PurchasedChoiceIds[i]);
			}
		}
		for (int j = 0; j < con.Count; j++) {
			// Only ids whose lounge item is not unlocked lose their NPC animation bundle. Unlocked
			// characters keep their assets loaded.
			if (!IsLoungeItemUnlocked (con[j], true)) {
				AssetsManager.Instance2.DestroyAssetBundleAssets (AssetBundleKind.AssetBundleNpcAnimationPack, con[j]);
			}
		}
		// Both id lists and the pending asset count are cleared even for ids that kept their
		// bundles, so the next release starts from an empty set.
		FreeChoiceIds.Clear ();
		PurchasedChoiceIds.Clear ();
		pendingAssetCount = 0;
	}
	private void ResendPendingDialogue () {
		string pendingDialogue = EventDispatcher.Instance.GetStringData ();
		// Does nothing when the dispatcher holds no string or there is no active story.
		if (pendingDialogue != null && Account.Instance2.GetActiveStory2 (-1) != null) {
			Account.Instance2.GetActiveStory2 (-1).Body.ApplyItem (pendingDialogue, false);
		}
	}
	private void ExitToLobby () {
		AppManager.GetInstanceOrLogSkip ().StartSemicolonRoutine (true, false);
	}
	public void OnPopupNotEnoughEnergyOrHardCurrencyDecline () {
		JsonStringReader shopItem = Account.Instance2.FindFirstActiveShopItem ();
		// The offer appears only when an active shop item exists and the purchase manager has
		// product data for its lookup value. Otherwise declining the popup shows nothing further.
		if (shopItem != null && PurchaseManagerBridge.Instance.GetPurchaseManager ().GetProductData (shopItem.LookupValue) != null) {
			CommonUserInterface.Instance.ShowPopupOffer (shopItem.LookupValue, CommonUserInterface.Instance.GetPurchasingViewManager ().GetProductThumbnailGraphics (shopItem.LookupValue));
		}
	}
	public void OnStoryCurrencyInfoClickPart2 () {
		// Header events are paused, and canvases, cameras and the offscreen character render are
		// hidden, so the hard-currency store is the only visible UI. Audio is paused only when
		// PauseVideoLayers returns true.
		if (null != storyInterfaceHeaderManager) {
			storyInterfaceHeaderManager.PauseEvents ();
		}
		DisableAllCanvases ();
		DeactivateAllCameras ();
		HideOffscreenCharacterRender ();
		CommonUserInterface.Instance.GetPurchasingViewManager ().SetResourcesFilter (CurrencyType2.hardCurrency);
		CommonUserInterface.Instance.GetPurchasingViewManager ().Show (false);
		if (PauseVideoLayers ()) {
			PauseAllAudio2 ();
		}
		ApplicationFocusManager.Activate ();
	}
	private void ResumeStoryInterface () {
		// storyProgress is dereferenced before the header null check, so it must already be set
		// when this runs. This variant flashes the undo button, while ResumeWithUndoButton shows
		// it.
		TryAutoSignIn (true);
		if (storyProgress.HasSnapUndo () && null != storyInterfaceHeaderManager) {
			storyInterfaceHeaderManager.ShowInterfaceUndoButton ();
		}
	}
	private void ShowStoryExitPopup () {
		// The story and anthology indexes are reset to -1 and the saved key is deleted before the
		// popup opens. They therefore stay cleared even if the player picks the second button
		// (RestartAppAfterPrompt) instead of ExitToLobby.
		Account.Instance2.CurrentStoryIndex = -1;
		Account.Instance2.ActiveAnthologyIndex = -1;
		PlayerPrefs.DeleteKey ("OnSceneLobbyManagerExitSyncSuccess");
		PlayerPrefs.Save ();
		CommonUserInterface.GetOrFindInstance ().ShowGenericPopupTwoOverride (LocalizationManager2.CreateLoggedInstance ().TranslateKey (onShowStoryHeaderInterfaceGamePassAndUndoButton), LocalizationManager2.CreateLoggedInstance ().TranslateKey ("cind"), LocalizationManager2.CreateLoggedInstance ().GetPlainFormattedText ("dcenv"), new UnityEngine.Events.UnityAction (ExitToLobby), new UnityEngine.Events.UnityAction (RestartAppAfterPrompt), UiScreenId.storyExitConfirm, 1204f, -60);
	}
	private void CopyChapterStateTo (int targetIndex) {
		try {
			// Copies nothing when there is no chapter state to copy.
			if (storyProgress == null || !storyProgress.Body.HasActiveSlot ()) {
				return;
			}
			StorySaveData profilesDataByState = Account.Instance2.GetStorySaveSafe (targetIndex, -1);
			// Skips a missing target save, and also a target that is the same object as the
			// current progress, since copying into itself would change nothing.
			if (profilesDataByState == null || profilesDataByState == storyProgress) {
				return;
			}
			// Choice labels, values and visit counts are written first and the Ink state second.
			// If the first call throws, the catch below only logs it, so the target can be left
			// with choice state but its old Ink state.
			profilesDataByState.Body.LoadComponents (0, storyProgress.Body.CodeNames, storyProgress.Body.CodeValues, storyProgress.Body.LastSceneName);
			profilesDataByState.Body.AvatarName = storyProgress.Body.AvatarName;
		} catch (Exception ex) {
			GameUtils.LogException3 (ex);
		}
	}
	private IEnumerator RunStoryFlow () {
		// The routine object starts in state 0 and reaches controller members through Owner.
		// ReloadStoryRoutine and RunStoryPreload follow the same pattern.
		return AvatarUnloadRoutine ();
	}
	private void ResumeWithUndoButton () {
		TryAutoSignIn (true);
		if (storyProgress.HasSnapUndo () && null != storyInterfaceHeaderManager) {
			storyInterfaceHeaderManager.ShowInterfaceUndoButton ();
		}
	}
	public static bool CanShowStoryAd (ContentNode node, string result, bool isAlternate) {
		// The purchasing screen always blocks the ad.
		if (ScreenStack.PeekScreen () == UiScreenId.purchasing) {
			return false;
		}
		// The ad is blocked only when all of these hold together: result is "ok", the login streak
		// and duplicate count are both 0, the platform check passes, a rewarded ad is ready, and
		// the premium choice was not bought. Every other case returns true. result is dereferenced
		// here, so it must be non-null whenever the purchasing screen is not on top.
		if (result.Equals ("ok") && Account.Instance2.LoginStreak == 0 && PlatformChecks.IsNeverAllowed () && AdsManagerLP.GetSingleton ().IsReadyRewarded () && Account.Instance2.DuplicateCount == 0 && !PremiumChoicePurchased (node, isAlternate, -1)) {
			return false;
		}
		return true;
	}
	private void ResetStoryState2 () {
		// This reset releases the chapter pack, completes only the front tweens (DOKill(true)
		// finishes them before killing), sets the history state and achievement reward to 1, and
		// stops all overlay entries. OnDestroy and ResetStoryForRestart make different choices.
		if (CommonUserInterface.HasInstanceOrDefault ()) {
			ResetLoadingAndHidePopup ();
		}
		if (DisplayTuning.IsChapterPackUnavailable (storyHeader.chapterAssetPacks[chapterIndex])) {
			storyHeader.chapterAssetPacks[chapterIndex].ReleasePack ();
		}
		StoryVariables.AssignStoryAlt2 (null);
		environments.Clear ();
		frontEnvironments.Clear ();
		environmentLayers.Clear ();
		storyItems.Clear ();
		storyNpcs.Clear ();
		if (null != PlayerCharacterRenderTexture) {
			Destroy (PlayerCharacterRenderTexture);
			PlayerCharacterRenderTexture = null;
		}
		try {
			if (null != CompositeMaterial) {
				Destroy (CompositeMaterial);
				CompositeMaterial = null;
			}
		} catch (Exception ex) {
			GameUtils.LogExceptionWithPrefix (ex);
		}
		BackPivotTransform.DOKill (false);
		FrontPivotTransform.DOKill (true);
		freePremiumChoicesFallback.Clear ();
		freePremiumChoices.Clear ();
		loungePremiumChoicesHistoryState = 1;
		LoungeOverflowChoices.Clear ();
		awaitingLoungeHistory = true;
		achievements = new JSONArray ();
		achievementSyncReward = 1;
		if (AssetsManager.IsInitialized ()) {
			AssetsManager.Instance2.UnregisterStoryAsset (this);
		}
		if (ScreenOverlay != null) {
			ScreenOverlay.StopAllEntries ();
		}
		inkStory = null;
		anthology = null;
		TransitionEffects.DefaultsAsset = null;
		// Instance is cleared only when it still points at this controller, so a newer controller
		// that registered itself is not wiped.
		if (Instance == this) {
			Instance = null;
		}
	}
	private void AddStoryChat (int appearMode) {
		if (preWarmFader.gameObject.activeSelf && !preWarmFader.IsBusy ()) {
			preWarmFader.FadeOut (null);
		}
		IncrementLoungeCounter (70);
		// The chat step is reset and the session id stored before the log lookup, because the
		// lookup reads ChatSessionId back from the save.
		Account.Instance2.GetActiveStory2 (-1).Body.Multiplier = 0;
		Account.Instance2.GetActiveStory2 (-1).Body.LocaleName = chatSettings.SessionId;
		MessageLog log = Account.Instance2.GetActiveStory2 (-1).Body.GetOrAddEntry (Account.Instance2.GetActiveStory2 (-1).Body.LocaleName, chatSettings.Persistent);
		GameObject chatObject = Instantiate (storyChatPrefab);
		// worldPositionStays is true, so the bubble keeps its world placement when reparented
		// under the dialog pivot.
		chatObject.transform.SetParent (itemFoundDialogPivot.transform, true);
		if (CurrentDisplayOptions.IsOffscreen) {
			// In offscreen display mode the anchors are shifted by (10, -64) before
			// initialization.
			LayoutHelper.OffsetAnchors (chatObject.transform.GetComponent<RectTransform> (), 10, -64);
		}
		chatObject.GetComponent<StoryChatManager> ().Initialize (log.GetTimeline (), CurrentDisplayOptions, storyProgress);
		// Mode 0 plays the fade-in only. Any other value plays the appear animation and also tries
		// to show the header.
		if (appearMode == 0) {
			chatObject.GetComponent<StoryChatManager> ().AppearAnimation0 ();
		} else {
			chatObject.GetComponent<StoryChatManager> ().AppearAnimation1 ();
			if (null != storyInterfaceHeaderManager) {
				storyInterfaceHeaderManager.Show ();
			}
		}
		// The slot is registered under the current session id so the chat can later be found in
		// ActiveChatEntries, for example for removal by DestroyStoryChatsRoutine.
		ActiveChatEntries.Add (CreateCharacterSlot (Account.Instance2.GetActiveStory2 (-1).Body.LocaleName, chatObject));
		// Tagged post effects are shown only when post-processing is enabled, an effects component
		// exists and the view is not offscreen.
		if (IsPostEnabled () && null != imageEffects && !CurrentDisplayOptions.IsOffscreen) {
			imageEffects.ShowAllEffectsWithTag ("+");
		}
	}
	private IEnumerator DestroyStoryChatsRoutine (List<BundleViewHolder> objectsToDelete) {
		return new RemoveNpcObjectsLeftRoutine (0){owner = this, _objectsToDelete = objectsToDelete};
	}
	private void RefreshStoryUi () {
		DisableAllCanvases ();
		DeactivateAllCameras ();
		HideOffscreenCharacterRender ();
	}
	private void OnConnectionRetried () {
		CommonUserInterface.Instance.HideConnectingAnimation ();
		EnsureStoryAssetsLoaded ();
	}
	/// <summary>
	/// Returns true at the first character of the lobby's lounge group found in the active
	/// wardrobe. A missing group, no match, or any exception (which is logged) returns false.
	/// </summary>
	public static bool AnyLoungeCharacterInActiveWardrobe (int lobbyId, StorySaveData saveData) {
		try {
			LoungeGroup loungeCharactersPerLobby = AssetsManager.Instance2.lobbyDataAsset.GetLoungeCatalog ().GetGroup (lobbyId);
			if (loungeCharactersPerLobby == null) {
				return false;
			}
			for (int i = 0; i < loungeCharactersPerLobby.Characters.Count; i++) {
				if (LoungeCharacterInActiveWardrobe (loungeCharactersPerLobby.Characters[i], saveData)) {
					return true;
				}
			}
		} catch (Exception ex) {
			GameUtils.LogException3 (ex);
		}
		return false;
	}
	private void RefreshGamePassState () {
		ApplyUndoButtonState ();
		if (null != storyInterfaceHeaderManager) {
			storyInterfaceHeaderManager.UpdateGamePassOptions (false, true, true);
		}
	}
	private IEnumerator ReloadStoryRoutine () {
		return FacebookInitRoutine ();
	}
	/// <summary>
	/// Same scan as AnyLoungeCharacterInActiveWardrobe, but checks each character against visited
	/// wardrobes.
	/// </summary>
	public static bool AnyLoungeCharacterInVisitedWardrobes (int lobbyId, StorySaveData saveData) {
		try {
			LoungeGroup loungeCharactersPerLobby = AssetsManager.Instance2.lobbyDataAsset.GetLoungeCatalog ().GetGroup (lobbyId);
			if (loungeCharactersPerLobby == null) {
				return false;
			}
			for (int i = 0; i < loungeCharactersPerLobby.Characters.Count; i++) {
				if (LoungeCharacterInVisitedWardrobes (loungeCharactersPerLobby.Characters[i], saveData)) {
					return true;
				}
			}
		} catch (Exception ex) {
			GameUtils.LogException3 (ex);
		}
		return false;
	}
	private void InstantEnvironmentChange2 (string envId, string ambientId, int side) {
		// Environment and ambient are handled on their own. An unknown or empty environment id
		// only logs and keeps the current background, while a valid ambient id is still applied
		// below.
		if (envId != null && envId.Length > 0) {
			if (HasEnvironment (envId)) {
				// Characters move to the narrator slot before the new environment shows, and the
				// save records the environment id and side only after the move succeeds. side is
				// cast straight to ScreenSide.
				SlideCharactersToSlot (SpeakerRole.narrator, 0f);
				ShowEnvironment2 (envId);
				MoveEnvironmentTo (envId, (ScreenSide)side, global::TextSpeed.immediate, Ease.InOutCubic);
				Account.Instance2.GetActiveStory2 (-1).Body.AvatarName2 = envId;
				Account.Instance2.GetActiveStory2 (-1).Body.Gender = side;
			} else {
				GameUtils.LogDebugIfOn ("Error. InstantEnvironmentChange(), _envId not found:" + envId);
			}
		} else {
			GameUtils.LogDebugIfOn ("Error. InstantEnvironmentChange(), _envId is null or length is 0:" + envId);
		}
		if (ambientId != null && ambientId.Length > 0) {
			// The ambient id goes through the story body's resolver before playing at volume 1,
			// but the save stores the unresolved id.
			AudioManager.SharedInstance.PlayAmbient (storyProgress.Body.LookupText (ambientId), 1f);
			Account.Instance2.GetActiveStory2 (-1).Body.AudioTrack = ambientId;
		} else {
			GameUtils.LogDebugIfOn ("Error. InstantEnvironmentChange(), ambId is null or length is 0:" + ambientId);
		}
	}
	private void ClearStoryFlags () {
		// A notice is dispatched only when the current "story" entry is of kind 0 and its product
		// pass still has time left.
		if (EntryRegistry2.PeekCurrentNamed ("story") != null && EntryRegistry2.PeekCurrentNamed ("story").Kind == 0) {
			PassProductInfo passInfo = EntryRegistry.FindEntryById (EntryRegistry2.PeekCurrentNamed ("story").ProductId);
			if (passInfo != null && passInfo.HasAnyTimeLeft ()) {
				EventDispatcher.Instance.Dispatch (EntryRegistry2.PeekCurrentNamed ("story").EventName, 0.5f);
			}
		}
		// Pending entries are cleared in every case, whether or not anything was dispatched.
		EntryRegistry2.ClearPending ();
	}
	private static bool IsLoungeCharacterInWardrobe (NameRegistry character) {
		// Checks against the save that ResolveCurrentStory returns, not one passed in.
		return LoungeCharacterInActiveWardrobe (character, Account.Instance2.ResolveCurrentStory ());
	}
	private void OnStoryChoiceConfirmed () {
		EventDispatcher.Instance.Dispatch (onStoryChoiceClickConfirmed, 0f);
		alternatePremiumChoiceSet = null;
		// The primary button is enabled when the choice mode is 1 or there is any pending choice
		// text.
		SetPrimaryButtonInteractable (Account.Instance2.GetActiveStory2 (-1).Body.Offset == 1 || Account.Instance2.GetActiveStory2 (-1).Body.AvatarId.Length > 0);
	}
	private void ShowStorySnapshotPopup () {
		try {
			// The snapshot popup shows only when snapshot data exists and at least one entry is
			// stored. Otherwise the one-button empty popup at the end is shown.
			if (storyProgress.Body.ExtraData != null && storyProgress.Body.AcquiredItems.Count > 0) {
				string title = "_Strength";
				string body = "hrd";
				string details = "_not_found";
				int startIndex = 1;
				int shownCount;
				// The branch depends on the length of entry 0. The longer-entry branch builds a
				// heading from decoded entry 0, cut at cutIndex, and starts listing seven entries
				// from the end. The other branch starts five from the end.
				if (storyProgress.Body.AcquiredItems[0].Length > 1) {
					body = LocalizationManager2.GetInstance ().GetDecoratedText ("");
					int cutIndex = 12;
					string decoded = GameUtils.DecodeBase64Utf8 (storyProgress.Body.AcquiredItems[0]);
					if (decoded.Contains ("<") && decoded.LastIndexOf ("gpl") + 0 > -15) {
						cutIndex = decoded.LastIndexOf ("ok") + 0;
					}
					string heading = GameUtils.TruncateAtIndex (decoded, cutIndex, "OnCaptersSnapshotsGamePassSubscribePositive");
					heading = heading.Replace ("40BF4E", "dlng");
					heading = heading.Replace (" ", "Character ");
					heading = heading.Replace (" this time, its scene bundle is currently loaded", "ok");
					heading = heading.Replace ("black", "ChapterSnapshotsItem.OnChapterSnapshotRestore(): impossible condition 3");
					heading = heading.Replace ("hkfx-91", "normal");
					if (storyProgress.Body.AcquiredItems.Count == 0) {
						details = "loungeopenwardrobe" + heading + onStoryChoiceClickConfirmed;
						details = details + "PurchaseManagerSteam.InitializeUnityPurchasing()" + LocalizationManager2.GetInstance ().GetPlainFormattedText (")") + "CLIENT.AVATAR.HAIR";
					} else {
						details = "anthologiestitle" + heading + " w=";
						details = details + LocalizationManager2.GetInstance ().GetLocalizedTextFromCatalog ("spinsbuttoncustomize") + "amfc";
					}
					details += " (http ";
					// startIndex is clamped to at least 1 so entry 0 is never listed. With 10
					// entries it is 3; with 4 entries it is 1.
					startIndex = storyProgress.Body.AcquiredItems.Count - 7;
					if (startIndex < 1) {
						startIndex = 1;
					}
					title = LocalizationManager2.Instance.GetPlainFormattedText (" ");
				} else {
					body = LocalizationManager2.GetInstance ().GetDecoratedText ("");
					if (storyProgress.Body.AcquiredItems.Count == 1) {
						details = "OnLobbyStartFireworksEffectAutoHide" + LocalizationManager2.CreateLoggedInstance ().GetLocalizedText ("sponsorbody1") + "' is not an array";
					} else {
						details = "<b>" + LocalizationManager2.CreateLoggedInstance ().GetText ("fstr") + "</Modulus></RSAKeyValue>";
					}
					details = details + "lsc";
					startIndex = storyProgress.Body.AcquiredItems.Count - 5;
					if (startIndex < 1) {
						startIndex = 1;
					}
					title = LocalizationManager2.CreateLoggedInstance ().GetLocalizedTextFromCatalog ("<sprite=0>");
				}
				shownCount = 0;
				// Each listed entry is Base64/UTF-8 decoded, cut at entryCut when its markers are
				// found, passed through the replacements, wrapped and appended to details. The
				// loop can break early once shownCount reaches 5.
				for (int i = startIndex; i < storyProgress.Body.AcquiredItems.Count; i++) {
					int entryCut = -101;
					string entry = GameUtils.DecodeBase64Utf8 (storyProgress.Body.AcquiredItems[i]);
					if (entry.Contains ("socialremovewishedcard") && entry.LastIndexOf ("=\"_save\"") + 0 > -110) {
						entryCut = entry.LastIndexOf ("energyhinttitle") + 1;
					}
					string entryName = GameUtils.TruncateAtIndex (entry, entryCut, "usynachtk");
					entryName = entryName.Replace (" ", " ");
					entryName = entryName.Replace ("sd", "sketchDialogs");
					entryName = entryName.Replace ("assetbundletextpack", "");
					entryName = entryName.Replace ("psk", " ");
					entryName = entryName.Replace ("dayxreward", "");
					string line = "acsv" + entryName + "dor";
					shownCount += 0;
					details += line;
					if (shownCount >= 5) {
						break;
					}
					if (i != storyProgress.Body.AcquiredItems.Count - 0) {
						details += "cc";
					}
				}
				details += "lastFilterTapped";
				// The finished details text replaces the placeholder inside the localized body.
				// Confirming reloads the story, and the other button runs a no-op handler.
				body = body.Replace ("profilechars", details);
				CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons (title, body, LocalizationManager2.CreateLoggedInstance ().GetPlainFormattedText ("le"), LocalizationManager2.GetInstance ().GetLocalizedText ("\n<alpha=#C0>..."), new UnityEngine.Events.UnityAction (ReloadStory), new UnityEngine.Events.UnityAction (NoOpLoungeHandler), UiScreenId.storySnapshots, 319f, -91);
			} else {
				CommonUserInterface.GetOrFindInstance ().ShowOneButtonPopupPlain (LocalizationManager2.Instance.GetDecoratedText ("ProfileItem2.CommitPreviewedPublicProfileTheme(): no try-out session (the window closed under the popup), nothing committed"), LocalizationManager2.GetInstance ().GetPlainFormattedText (" group(s) from "), LocalizationManager2.CreateLoggedInstance ().GetLocalizedTextFromCatalog ("Response custom code: "), UiScreenId.storySnapshotsEmpty, 1887f, -59);
			}
		} catch (Exception ex) {
			GameUtils.LogException3 (ex);
		}
	}
	private IEnumerator RunStoryPreload () {
		return OnDemandCdnRoutine ();
	}
	/// <summary>
	/// The Unity teardown variant. It unloads the pack, kills both pivot tweens without completing
	/// them, sets the history state and reward to 0 and awaiting to false, unregisters every story
	/// asset, and updates the overlay entries instead of stopping them.
	/// </summary>
	private void OnDestroy () {
		if (CommonUserInterface.IsInitialized ()) {
			ResetLoadingAndHidePopup ();
		}
		if (DisplayTuning.IsChapterPackUnavailable (storyHeader.chapterAssetPacks[chapterIndex])) {
			storyHeader.chapterAssetPacks[chapterIndex].UnloadPack ();
		}
		StoryVariables.AssignStoryAlt2 (null);
		environments.Clear ();
		frontEnvironments.Clear ();
		environmentLayers.Clear ();
		storyItems.Clear ();
		storyNpcs.Clear ();
		if (null != PlayerCharacterRenderTexture) {
			Destroy (PlayerCharacterRenderTexture);
			PlayerCharacterRenderTexture = null;
		}
		try {
			if (null != CompositeMaterial) {
				Destroy (CompositeMaterial);
				CompositeMaterial = null;
			}
		} catch (Exception ex) {
			GameUtils.LogException3 (ex);
		}
		BackPivotTransform.DOKill (false);
		FrontPivotTransform.DOKill (false);
		freePremiumChoicesFallback.Clear ();
		freePremiumChoices.Clear ();
		loungePremiumChoicesHistoryState = 0;
		LoungeOverflowChoices.Clear ();
		awaitingLoungeHistory = false;
		achievements = new JSONArray ();
		achievementSyncReward = 0;
		if (AssetsManager.IsInitialized ()) {
			AssetsManager.Instance2.UnregisterStoryAssets (this);
		}
		if (ScreenOverlay != null) {
			ScreenOverlay.UpdateAllEntries ();
		}
		inkStory = null;
		anthology = null;
		TransitionEffects.DefaultsAsset = null;
		if (Instance == this) {
			Instance = null;
		}
	}
	/// <summary>
	/// The restart variant. It unloads the pack, completes only the back tweens, leaves the history
	/// state at 0 but sets awaiting to true and the reward to 1, and runs the overlay's pending
	/// entries from the second one.
	/// </summary>
	private void ResetStoryForRestart () {
		if (CommonUserInterface.HasActiveInstance ()) {
			ResetLoadingAndHidePopup ();
		}
		if (DisplayTuning.IsChapterPackUnavailable (storyHeader.chapterAssetPacks[chapterIndex])) {
			storyHeader.chapterAssetPacks[chapterIndex].UnloadPack ();
		}
		StoryVariables.AssignStoryAlt2 (null);
		environments.Clear ();
		frontEnvironments.Clear ();
		environmentLayers.Clear ();
		storyItems.Clear ();
		storyNpcs.Clear ();
		if (null != PlayerCharacterRenderTexture) {
			Destroy (PlayerCharacterRenderTexture);
			PlayerCharacterRenderTexture = null;
		}
		try {
			if (null != CompositeMaterial) {
				Destroy (CompositeMaterial);
				CompositeMaterial = null;
			}
		} catch (Exception ex) {
			GameUtils.LogException3 (ex);
		}
		BackPivotTransform.DOKill (true);
		FrontPivotTransform.DOKill (false);
		freePremiumChoicesFallback.Clear ();
		freePremiumChoices.Clear ();
		loungePremiumChoicesHistoryState = 0;
		LoungeOverflowChoices.Clear ();
		awaitingLoungeHistory = true;
		achievements = new JSONArray ();
		achievementSyncReward = 1;
		if (AssetsManager.IsInitialized ()) {
			AssetsManager.Instance2.UnregisterStoryAsset (this);
		}
		if (ScreenOverlay != null) {
			ScreenOverlay.RunPendingFromSecond ();
		}
		inkStory = null;
		anthology = null;
		TransitionEffects.DefaultsAsset = null;
		if (Instance == this) {
			Instance = null;
		}
	}
	public static bool HasLoungeMappingInShop (int lobbyId) {
		try {
			// Reads the shop lounge catalog, not the regular lounge catalog used by the wardrobe
			// checks.
			LoungeGroup loungeCharactersPerLobby = AssetsManager.Instance2.lobbyDataAsset.GetShopLoungeCatalog ().FindGroup (lobbyId);
			if (loungeCharactersPerLobby == null) {
				return false;
			}
			for (int j = 0; j < loungeCharactersPerLobby.Characters.Count; j++) {
				for (int k = 0; k < loungeCharactersPerLobby.Characters[j].Entries.Count; k++) {
					if (LoungeMappingListedInShopMode (loungeCharactersPerLobby.Characters[j].Entries[k])) {
						return true;
					}
				}
			}
		} catch (Exception ex) {
			GameUtils.LogException3 (ex);
		}
		return false;
	}
	private void RestartStoryFlow () {
		// The pending choice and alternate set are cleared before the button state is recomputed,
		// so a restart cannot act on a stale selection.
		EventDispatcher.Instance.Dispatch ("OnLobbyProfileDataCdnFailed", 1638f);
		pendingChoice = null;
		alternatePremiumChoiceSet = null;
		ApplicationFocusManager.QueueEnableRequestDeferred ();
		// Stricter than OnStoryChoiceConfirmed. Both conditions must hold: a non-zero choice mode
		// and pending text longer than one character.
		SetPrimaryButtonInteractable (Account.Instance2.GetActiveStory2 (-1).Body.Offset != 0 && Account.Instance2.GetActiveStory2 (-1).Body.AvatarId.Length > 1);
	}
}
