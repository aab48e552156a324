/*
 * Coroutines behind the profile screen that turn queues and downloads into one-at-a-time UI steps.
 * Two loops drain the profile-message queue and the received-gift inbox. Each pass waits until no
 * other popup or connection animation is visible, shows one item, and then polls a flag until code
 * outside the loop clears it. The gift-card routines fill CardCarousel from the popped gift and
 * then hand off to ShowCardOptionsOrDownload. Each download routine waits for AssetsManager to go
 * idle, queues bundles, sets the progress snapshot, and starts the download with success and
 * failure callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public partial class ProfileItem2 : MonoBehaviour
{
	/// <summary>
	/// The backend request is held back until the current frame has rendered, plus a tenth of a
	/// second.
	/// </summary>
	private IEnumerator CardUpgradeRoutine()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForSeconds(0.1f);
		ExecuteCardUpgradeBackendRequest();
	}

	private IEnumerator PendingFriendRoutine2()
	{
		// CountPending is re-read on every pass, so messages queued while one is showing are also
		// shown before the loop ends.
		while (NotificationQueue2.Instance.CountPending() > 0)
		{
			yield return new WaitForSeconds(0.5f);
			// Polls every 0.2 s so the message popup never opens over another popup or the
			// connection animation.
			while (CommonUserInterface.Instance.AnyGenericPopupIsActive() || CommonUserInterface.Instance.PopupGenericNotificationActive() || CommonUserInterface.Instance.ConnectionAnimationEnabled())
			{
				yield return new WaitForSeconds(0.2f);
			}
			SpriteHolder message = NotificationQueue2.Instance.PopMessage();
			// A null pop shows nothing, and the pass goes straight on to the waits below.
			if (message != null)
			{
				// isCardsLoaded marks the message popup as open, and the wait at the loop below
				// ends only when something outside this routine sets it false.
				// onProfileMessageClosed is the close callback handed to the popup.
				isCardsLoaded = true;
				CommonUserInterface.Instance.ShowPopupGenericNotification(message, onProfileMessageClosed);
			}
			yield return new WaitForSeconds(0.2f);
			while (isCardsLoaded)
			{
				yield return new WaitForSeconds(0.2f);
			}
			yield return new WaitForSeconds(0.2f);
		}
		// These are reset only after the queue is empty, so the handle stays set for the routine's
		// whole run.
		cardOptionsCoroutine = null;
		isCardsLoaded = false;
	}

	private IEnumerator BadgeLockedRoutine2()
	{
		// This uses the same one-at-a-time pattern as the message loop. Here isCollectingGift is
		// the flag that must be cleared elsewhere before the next gift is shown.
		while (Account.Instance2.Profile.Favorites.QueuedCount() > 0)
		{
			while (CommonUserInterface.Instance.AnyGenericPopupIsActive() || LobbyUserInterface.Instance.FriendsCurrencyPopupActive() || CommonUserInterface.Instance.ConnectionAnimationEnabled())
			{
				yield return new WaitForSeconds(0.2f);
			}
			// friendsData is overwritten on each pass and kept in a field, so FriendRoutineState
			// reads the gift of the popup now open.
			friendsData = Account.Instance2.Profile.Favorites.TakeQueuedFront();
			if (friendsData != null && friendsData.FeaturedCard != null)
			{
				isCollectingGift = true;
				// GiftType 0 opens the currency popup, and every other value opens the generic
				// gift popup.
				if (friendsData.FeaturedCard.FirstValue == 0)
				{
					LobbyUserInterface.Instance.ShowFriendsCurrencyReceivedPopup(friendsData);
				}
				else
				{
					LobbyUserInterface.Instance.ShowFriendsGiftReceivedPopup(friendsData);
				}
			}
			yield return new WaitForSeconds(0.2f);
			while (isCollectingGift)
			{
				yield return new WaitForSeconds(0.2f);
			}
			yield return new WaitForSeconds(0.2f);
		}
		friendsCoroutine = null;
		isCollectingGift = false;
		friendsData = null;
		// This runs once the inbox is empty, after friendsData has been cleared.
		OnNeedToCheckForEmptyFriendsPage();
	}

	/// <summary>
	/// The carousel is loaded from the gift in friendsData. With a card id of 0 or more, it shows
	/// collected cards focused on that card and raises its count. Otherwise it loads unfiltered
	/// with -1 ids. After one second for the letter animation, control passes to
	/// ShowCardOptionsOrDownload.
	/// </summary>
	private IEnumerator FriendRoutineState()
	{
		cardViewMode = GiftCardAction.viewGiftCardAsIncomingGift;
		if (friendsData != null && friendsData.FeaturedCard != null && friendsData.FeaturedCard.FourthValue >= 0)
		{
			CardCarousel.Instance.LoadCards(CardsFilter.cardsFilterCollected, friendsData.FeaturedCard.FourthValue, -1);
			CardCarousel.Instance.IncrementCardCount(friendsData.FeaturedCard.FourthValue);
		}
		else
		{
			CardCarousel.Instance.LoadCards(CardsFilter.cardsFilterNone, -1, -1);
		}
		LobbyUserInterface.Instance.ShowLetterAppearAnimation(false, "");
		yield return new WaitForSeconds(1f);
		ShowCardOptionsOrDownload();
	}

	private IEnumerator HideLetterRoutine()
	{
		// The 0.25 s wait covers the disappear animation, and the flag is cleared before
		// ShowCardOptionsOrDownload runs.
		LobbyUserInterface.Instance.ShowLetterDisappearAnimation("");
		yield return new WaitForSeconds(0.25f);
		showingCardGiftAnimation = false;
		ShowCardOptionsOrDownload();
	}

	private IEnumerator LayoutRebuildRoutine(RectTransform rectTransform)
	{
		// Waiting for end of frame lets layout changes made this frame land before the forced
		// rebuild.
		yield return new WaitForEndOfFrame();
		LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
	}

	private IEnumerator AssetBundleInitRoutine()
	{
		EventDispatcher.Instance.Dispatch(onLiveProfileThemesLoaderStop, 0f);
		while (AssetsManager.Instance2.IsBusy())
		{
			yield return new WaitForSeconds(0.05f);
		}
		// The folder kind is selectedCutscene.RecordVersion cast to AnthologyKind. The result
		// arrives only through the two callbacks, and the trailing yield does no further work.
		AssetsManager.Instance2.InitializeAssetBundleFolder((AnthologyKind)selectedCutscene.RecordVersion, CutsceneAssetBundleFolderInitializeSuccess, CutsceneAssetsDownloadFailed);
		yield return null;
	}

	private IEnumerator AssetDownloadRoutine()
	{
		AssetsManager.Instance2.GetLoadingProgressSnapshot().SetStage(0);
		CommonUserInterface.Instance.ShowConnectingAnimationWithProgress(96);
		yield return new WaitForSeconds(0.2f);
		while (AssetsManager.Instance2.IsBusy())
		{
			yield return new WaitForSeconds(0.05f);
		}
		// The queue order is: the cutscene view, the Mgl story pack, the optional Gfk, Jplk and
		// Ocnm packs, and finally the activation entry queued after every pack.
		AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleCutsceneView, -1, -1, DownloadAction.finishDownloadAndProceed, false, true, false, null, -1, false, "", false, false);
		AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStoryAssetPack, selectedCutscene.ParseMglBeforeAsp(), selectedCutscene.ParseMglAfterAsp(), DownloadAction.finishDownloadAndProceed, false, true, false, null, -1, false, "", false, false);
		// An optional pack is queued only when both of its bounds are 0 or more. Gfk also needs a
		// non-empty Label, and Jplk a non-empty Source.
		if (selectedCutscene.ParseGfkBeforeAsp() >= 0 && selectedCutscene.ParseGfkAfterAsp() >= 0 && selectedCutscene.Label.Length > 0)
		{
			AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStoryAssetPack, selectedCutscene.ParseGfkBeforeAsp(), selectedCutscene.ParseGfkAfterAsp(), DownloadAction.finishDownloadAndProceed, true, true, false, null, -1, false, "", false, false);
		}
		if (selectedCutscene.ParseJplkBeforeAsp() >= 0 && selectedCutscene.ParseJplkAfterAsp() >= 0 && selectedCutscene.Source.Length > 0)
		{
			AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStoryAssetPack, selectedCutscene.ParseJplkBeforeAsp(), selectedCutscene.ParseJplkAfterAsp(), DownloadAction.finishDownloadAndProceed, true, true, false, null, -1, false, "", false, false);
		}
		if (selectedCutscene.ParseOcnmBeforeAsp() >= 0 && selectedCutscene.ParseOcnmAfterAsp() >= 0)
		{
			// Only the Ocnm pack goes through QueueAssetBundleDownloadNoSkip, and its last
			// argument is taken from PlatformChecks.IsSafeToRunNow at queue time.
			AssetsManager.Instance2.QueueAssetBundleDownloadNoSkip(AssetBundleKind.AssetBundleStoryAssetPack, selectedCutscene.ParseOcnmBeforeAsp(), selectedCutscene.ParseOcnmAfterAsp(), DownloadAction.finishDownloadAndProceed, true, true, false, null, -1, "", false, PlatformChecks.IsSafeToRunNow());
		}
		AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStoryAssetPackActivate, 0, 0, DownloadAction.finishDownloadAndProceed, false, false, false, null, -1, false, "", false, false);
		AssetsManager.Instance2.GetLoadingProgressSnapshot().SetSpeed(SpeedPreset.Fast);
		AssetsManager.Instance2.GetLoadingProgressSnapshot().SetRange(0f, 1f);
		AssetsManager.Instance2.DownloadQueuedAssetBundles(CutsceneAssetsDownloadSuccess, CutsceneAssetsDownloadFailed, false);
	}

	private IEnumerator CardPoolDownloadRoutine(int _poolSize)
	{
		cardDownloadFailed = true;
		AssetsManager.Instance2.GetLoadingProgressSnapshot().SetStage(0);
		// An incoming gift gets the hint-style connecting animation, and every other view mode
		// gets the progress-style one.
		if (cardViewMode == GiftCardAction.viewGiftCardAsIncomingGift)
		{
			CommonUserInterface.Instance.ShowConnectingAnimationWithHint("", 0);
		}
		else
		{
			CommonUserInterface.Instance.ShowConnectingAnimationWithProgress(96);
		}
		EventDispatcher.Instance.Dispatch(onLiveProfileThemesLoaderStop, 0f);
		while (AssetsManager.Instance2.IsBusy())
		{
			yield return new WaitForSeconds(0.05f);
		}
		yield return new WaitForSeconds(0.2f);
		// With no neighbour cards around the current scroll index, nothing is queued and control
		// goes straight to ShowCardOptionsOrDownload.
		List<IncrementSettings> pendingCards = CardCarousel.Instance.GetNeighbourCards(_poolSize);
		if (pendingCards.Count == 0)
		{
			GameUtils.LogDebugIfEnabledFlag("ProfileItem2._DownloadCardsPool(): nothing to download around scroll index " + CardCarousel.Instance.GetCurrentIndexFromLoad().ToString());
			ShowCardOptionsOrDownload();
			yield break;
		}
		int keepLimit = GameBalance.Instance.GetCcpoolKeepLimit();
		// A positive keep limit is raised to at least the pool size, so eviction keeps no fewer
		// cards than the pool being fetched. For example, a limit of 10 with a pool of 20 gives
		// 20, and a limit of 30 stays 30. A limit of 0 or less is passed on unchanged.
		if (keepLimit > 0 && keepLimit < _poolSize)
		{
			keepLimit = _poolSize;
		}
		int released = CardCarousel.Instance.DeleteExcessAssets(keepLimit);
		// When cards were released, the routine waits one frame and then for UnloadUnusedAssets to
		// finish before downloading more.
		if (released > 0)
		{
			GameUtils.LogDebugIfEnabledFlag("ProfileItem2._DownloadCardsPool(): released " + released.ToString() + " far card(s), unloading unused assets");
			yield return null;
			yield return Resources.UnloadUnusedAssets();
		}
		// AssetsManager is checked again because it may have become busy during the unload.
		while (AssetsManager.Instance2.IsBusy())
		{
			yield return new WaitForSeconds(0.05f);
		}
		GameUtils.LogDebugIfEnabledFlag("ProfileItem2._DownloadCardsPool(): downloading " + pendingCards.Count.ToString() + " card(s) around scroll index " + CardCarousel.Instance.GetCurrentIndexFromLoad().ToString() + ", direction " + CardCarousel.Instance.GetNavDirectionAlt2().ToString());
		for (int i = 0; i < pendingCards.Count; i++)
		{
			// MinValue serves as the card id. A body-variation id of 0 or more replaces it, and -1
			// keeps the original.
			int cardId = pendingCards[i].MinValue;
			int variationCardId = AssetLookup.GetCardIdForCardBodyVariation(pendingCards[i].MinValue);
			if (variationCardId >= 0)
			{
				cardId = variationCardId;
			}
			AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleCollectableCard, cardId, -1, DownloadAction.startDownloadAndProceed, false, false, false, null, -1, false, "", false, false);
		}
		AssetsManager.Instance2.GetLoadingProgressSnapshot().SetSpeed(SpeedPreset.Fast);
		AssetsManager.Instance2.GetLoadingProgressSnapshot().SetRange(0f, 1f);
		AssetsManager.Instance2.DownloadQueuedAssetBundles(AllCollectableCardsDownloadSuccess, AllCollectableCardsDownloadFailed, false);
	}

	/// <summary>
	/// This downloads the visible cards without an empty-list check or eviction, so an empty list
	/// still starts a download with nothing new queued.
	/// </summary>
	private IEnumerator CardDownloadRoutine()
	{
		AssetsManager.Instance2.GetLoadingProgressSnapshot().SetStage(0);
		if (cardViewMode == GiftCardAction.viewGiftCardAsIncomingGift)
		{
			CommonUserInterface.Instance.ShowConnectingAnimationWithHint("", 0);
		}
		else
		{
			CommonUserInterface.Instance.ShowConnectingAnimationWithProgress(96);
		}
		EventDispatcher.Instance.Dispatch(onLiveProfileThemesLoaderStop, 0f);
		while (AssetsManager.Instance2.IsBusy())
		{
			yield return new WaitForSeconds(0.05f);
		}
		yield return new WaitForSeconds(0.2f);
		// A second idle check catches work started during the 0.2 s delay.
		while (AssetsManager.Instance2.IsBusy())
		{
			yield return new WaitForSeconds(0.05f);
		}
		List<IncrementSettings> visibleCards = CardCarousel.Instance.GetVisibleCards();
		for (int i = 0; i < visibleCards.Count; i++)
		{
			int cardId = visibleCards[i].MinValue;
			int variationCardId = AssetLookup.GetCardIdForCardBodyVariation(visibleCards[i].MinValue);
			if (variationCardId >= 0)
			{
				cardId = variationCardId;
			}
			AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleCollectableCard, cardId, -1, DownloadAction.startDownloadAndProceed, false, false, false, null, -1, false, "", false, false);
		}
		AssetsManager.Instance2.GetLoadingProgressSnapshot().SetSpeed(SpeedPreset.Fast);
		AssetsManager.Instance2.GetLoadingProgressSnapshot().SetRange(0f, 1f);
		AssetsManager.Instance2.DownloadQueuedAssetBundles(AllCollectableCardsDownloadSuccess, AllCollectableCardsDownloadFailed, false);
	}
}
