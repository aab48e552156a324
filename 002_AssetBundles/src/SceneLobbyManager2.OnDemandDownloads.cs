/*
 * Coroutines that load content bundles on demand for the lobby, each following the same pattern:
 * reset the shared loading progress, show the connecting animation with progress, poll every 0.05
 * seconds until AssetsManager.Instance2 is idle, queue bundles, set the progress preset and range,
 * then start DownloadQueuedAssetBundles with a success and a failure callback. Only the public
 * profile routine waits for its early downloads to finish; every final download is left running,
 * and its outcome arrives through the named callbacks. The routines share lobby fields such as
 * blockingPopupOpen, isOfferwallOpen, filterCount, isPanelOpen and cutsceneData. The asset folder
 * setup reports through onAssetFolderInitialized, and onCutscenePreloadFailed also serves as the
 * cutscene preload's failure callback.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Runtime.CompilerServices;





public partial class SceneLobbyManager2 : MonoBehaviour
{
	
	
	/// <summary>
	/// Runs in three phases: an optional live theme thumbnails download, an optional download of
	/// the window theme from GetPreloadProfileThemeIndex, then one large queue of profile bundles.
	/// The first two phases are each awaited with their own busy loop; the last is started and not
	/// awaited.
	/// </summary>
	private IEnumerator OpenPublicProfileRoutine()
	{
		// The flag is raised before the first yield, so it is already set for the whole time the
		// coroutine waits.
		blockingPopupOpen = true;
		ProfileItem2.expandCollectedCardsByDefault = false;
		ProfileItem2.expandBadgesByDefault = false;
		AssetsManager.Instance2.GetLoadingProgressSnapshot().InitializeWithWeightAndMaximum(0);
		CommonUserInterface.Instance.ShowConnectingAnimationWithProgress(96);
		yield return new WaitForEndOfFrame();
		
		// Queueing starts only once any download already in progress has finished.
		while (AssetsManager.Instance2.IsBusy())
		{
			GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2.OpenPublicProfile(): AssetsManager.Instance.IsBusy()");
			yield return new WaitForSeconds(0.05f);
		}
		// Tried only while the Fdlpt setting is off, profileDataAsset6 is not loaded and
		// isPanelOpen is false. isPanelOpen turns true after two misses, so later openings skip
		// this step.
		if (!GameBalance.Instance.IsFdlptSet() && AssetsManager.Instance2.profileDataAsset6 == null && !isPanelOpen)
		{
			AssetsManager.Instance2.GetLoadingProgressSnapshot().SetType(SpeedPreset.Fast);
			AssetsManager.Instance2.GetLoadingProgressSnapshot().SetAllocatedAssetBundleRange(0f, 1f);
			AssetsManager.Instance2.QueueLiveProfileThumbnailsBundle();
			AssetsManager.Instance2.DownloadQueuedAssetBundles(onLiveProfileThumbnailsCdnSuccess, onLiveProfileThumbnailsCdnFailed, true);
			yield return new WaitForEndOfFrame();
			while (AssetsManager.Instance2.IsBusy())
			{
				yield return new WaitForSeconds(0.05f);
			}
			// Success is judged by whether profileDataAsset6 was filled, not by which callback
			// ran.
			if (AssetsManager.Instance2.profileDataAsset6 == null)
			{
				// Counts misses: the first miss leaves filterCount at 1, the second makes it 2 and
				// sets isPanelOpen. In this file the counter is only ever increased.
				filterCount++;
				if (filterCount >= 2)
				{
					isPanelOpen = true;
				}
				GameUtils.LogDebugIfEnabled("SceneLobbyManager2.OpenPublicProfile(): live profile theme thumbnails unavailable (miss " + filterCount + "), the full themes load as before");
			}
			// Progress is reset after each early phase, so the next phase's bar starts from zero.
			AssetsManager.Instance2.GetLoadingProgressSnapshot().InitializeWithWeightAndMaximum(0);
		}
		// A negative index skips the own theme phase entirely.
		int ownWindowThemeId = GetPreloadProfileThemeIndex();
		if (ownWindowThemeId >= 0)
		{
			GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2.OpenPublicProfile(): loading the own window theme " + ownWindowThemeId + " before the profile's bundles");
			AssetsManager.Instance2.GetLoadingProgressSnapshot().SetType(SpeedPreset.Fast);
			AssetsManager.Instance2.GetLoadingProgressSnapshot().SetAllocatedAssetBundleRange(0f, 1f);
			AssetsManager.Instance2.QueuePublicProfileThemeBundle(ownWindowThemeId);
			AssetsManager.Instance2.DownloadQueuedAssetBundles(onOwnPublicProfileThemeCdnSuccess, onOwnPublicProfileThemeCdnFailed, true);
			yield return new WaitForEndOfFrame();
			while (AssetsManager.Instance2.IsBusy())
			{
				yield return new WaitForSeconds(0.05f);
			}
			// As with the thumbnails, the result is checked by looking the theme up after the
			// download rather than through the callbacks.
			if (AssetLookup.FindPublicProfileTheme(ownWindowThemeId) == null)
			{
				GameUtils.LogDebugIfEnabled("SceneLobbyManager2.OpenPublicProfile(): the own window theme " + ownWindowThemeId + " did not arrive, the window opens with the default art");
				NotifyProfileThemeMiss(ownWindowThemeId);
			}
			AssetsManager.Instance2.GetLoadingProgressSnapshot().InitializeWithWeightAndMaximum(0);
		}
		// Any language whose enum value is above 1 falls back to index 0, so only indices 0 and 1
		// are requested for the localized profile data.
		int localizedIndex = (int)LanguageManager.Instance.GetSelectedLanguage();
		if (localizedIndex > 1)
		{
			localizedIndex = 0;
		}
		// The two profile data bundles use finishDownloadAndProceed, while the packs queued after
		// them use startDownloadAndProceed.
		AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleProfileDataLocalized, localizedIndex, -1,
			DownloadAction.finishDownloadAndProceed, false);
		AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleProfileData, 0, -1,
			DownloadAction.finishDownloadAndProceed, false);
		// The bound is inclusive: a maxAnthologyIndex of 2 queues profile packs 0, 1 and 2.
		for (int anthologyIndex = 0; AssetsManager.Instance2.lobbyDataAsset != null && anthologyIndex <= AssetsManager.Instance2.lobbyDataAsset.maxAnthologyIndex; anthologyIndex++)
		{
			AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleProfilePack, anthologyIndex, -1,
				DownloadAction.startDownloadAndProceed, false);
		}
		if (AssetsManager.Instance2.lobbyDataAsset != null)
		{
			// The maximum is refreshed before the loop reads maxLiveProfileThemeId as its
			// inclusive bound.
			AssetsManager.Instance2.lobbyDataAsset.RefreshProfileThemeMaximum();
			for (int liveThemeIndex = 0; liveThemeIndex <= AssetsManager.Instance2.lobbyDataAsset.maxLiveProfileThemeId; liveThemeIndex++)
			{
				// Themes that profileDataAsset6 already holds are not downloaded again.
				if (AssetsManager.Instance2.profileDataAsset6 != null && AssetsManager.Instance2.profileDataAsset6.HasLiveProfileTheme(liveThemeIndex))
				{
					continue;
				}
				AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleLiveProfileTheme, liveThemeIndex, -1,
					DownloadAction.startDownloadAndProceed, false);
			}
		}
		// Null anthology entries and anthologies without enableIconsPack are skipped. The icons
		// pack index comes from each anthology's header.
		for (int anthologyIndex = 0; anthologyIndex < AssetsManager.Instance2.anthologyAssets.Count; anthologyIndex++)
		{
			if (AssetsManager.Instance2.anthologyAssets[anthologyIndex] != null && AssetsManager.Instance2.anthologyAssets[anthologyIndex].header.enableIconsPack)
			{
				AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleIconsPack, AssetsManager.Instance2.anthologyAssets[anthologyIndex].header.GetIconsPackAssetIndex(), -1,
					DownloadAction.startDownloadAndProceed, false);
			}
		}
		AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleProfileData2, 0, -1,
			DownloadAction.startDownloadAndProceed, false);
		AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleProfileData3, 0, -1,
			DownloadAction.startDownloadAndProceed, false);
		// The Slow preset is used only for this large final queue; every other download in this
		// file uses Fast.
		AssetsManager.Instance2.GetLoadingProgressSnapshot().SetType(SpeedPreset.Slow);
		AssetsManager.Instance2.GetLoadingProgressSnapshot().SetAllocatedAssetBundleRange(0f, 1f);
		AssetsManager.Instance2.DownloadQueuedAssetBundles(onLobbyProfileDataCdnSuccess, onLobbyProfileDataCdnFailed, false);
	}

	
	
	/// <summary>
	/// When profileDataAsset5 is already loaded, the shop opens at once with no yield. Otherwise
	/// the routine blocks, waits until the manager is idle, and downloads the bundle; the result
	/// then goes to the skin shop callbacks.
	/// </summary>
	private IEnumerator OpenSkinShopRoutine()
	{
		if (AssetsManager.Instance2.profileDataAsset5 != null)
		{
			CommonUserInterface.Instance.ShowSkinShop(-1);
		}
		else
		{
			blockingPopupOpen = true;
			AssetsManager.Instance2.GetLoadingProgressSnapshot().InitializeWithWeightAndMaximum(0);
			CommonUserInterface.Instance.ShowConnectingAnimationWithProgress(96);
			yield return new WaitForEndOfFrame();
			while (AssetsManager.Instance2.IsBusy())
			{
				yield return new WaitForSeconds(0.05f);
			}
			AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleProfileData5, 0, -1, DownloadAction.startDownloadAndProceed);
			AssetsManager.Instance2.GetLoadingProgressSnapshot().SetType(SpeedPreset.Fast);
			AssetsManager.Instance2.GetLoadingProgressSnapshot().SetAllocatedAssetBundleRange(0f, 1f);
			AssetsManager.Instance2.DownloadQueuedAssetBundles(onLobbySkinShopCdnSuccess, onLobbySkinShopCdnFailed, false);
		}
	}

	
	
	/// <summary>
	/// Unlike the visible-cards routine, this one also raises the offerwall flag and may release
	/// far cards before it queues anything.
	/// </summary>
	private IEnumerator DownloadCardsPoolRoutine(int _poolSize)
	{
		blockingPopupOpen = true;
		isOfferwallOpen = true;
		AssetsManager.Instance2.GetLoadingProgressSnapshot().InitializeWithWeightAndMaximum(0);
		CommonUserInterface.Instance.ShowConnectingAnimationWithProgress(96);
		while (AssetsManager.Instance2.IsBusy())
		{
			yield return new WaitForSeconds(0.05f);
		}
		// A fixed 0.2 second pause comes after the busy wait and before the carousel is asked for
		// neighbours.
		yield return new WaitForSeconds(0.2f);
		List<IncrementSettings> ambessaStructs = CardCarousel.Instance.GetNeighbourCards(_poolSize);
		// With no neighbours to fetch, the routine goes straight to ShowCardOptionsOrDownload and
		// stops before any unloading.
		if (ambessaStructs.Count == 0)
		{
			GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2._DownloadCardsPool(): nothing to download around scroll index " + CardCarousel.Instance.GetCurrentIndexFromLoad());
			ShowCardOptionsOrDownload();
			yield break;
		}
		int unloadSize = GameBalance.Instance.GetCcpoolKeepLimit();
		// A positive keep limit below the pool size is raised to the pool size, so the cards about
		// to be requested are kept. For example, a limit of 10 with a pool of 20 becomes 20. A
		// limit of 0 or less is passed on unchanged.
		if (unloadSize > 0 && unloadSize < _poolSize)
		{
			unloadSize = _poolSize;
		}
		int unloadedCardCount = CardCarousel.Instance.DeleteExcessAssets(unloadSize);
		if (unloadedCardCount > 0)
		{
			GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2._DownloadCardsPool(): released " + unloadedCardCount + " far card(s), unloading unused assets");
			// One frame passes before Resources.UnloadUnusedAssets, and the coroutine then waits
			// for that unload to complete.
			yield return null;
			yield return Resources.UnloadUnusedAssets();
		}
		// Checked again because unloading can take several frames before the download queue is
		// built.
		while (AssetsManager.Instance2.IsBusy())
		{
			yield return new WaitForSeconds(0.05f);
		}
		GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2._DownloadCardsPool(): downloading "+ ambessaStructs.Count + " card(s) around scroll index " + CardCarousel.Instance.GetCurrentIndexFromLoad() + ", direction " + CardCarousel.Instance.GetNavDirectionAlt2());
		for (int i = 0; i < ambessaStructs.Count; i++)
		{
			// MinValue is the default bundle index. When GetCardIdForCardBodyVariation returns 0
			// or more, that id replaces it; a result of -1 keeps MinValue.
			int itemDirectoryIndex = ambessaStructs[i].MinValue;
			int libraryCardCachesIndex = AssetLookup.GetCardIdForCardBodyVariation(ambessaStructs[i].MinValue);
			if (libraryCardCachesIndex >= 0)
			{
				itemDirectoryIndex = libraryCardCachesIndex;
			}
			AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleCollectableCard, itemDirectoryIndex, -1,
				DownloadAction.startDownloadAndProceed);
		}
		AssetsManager.Instance2.GetLoadingProgressSnapshot().SetType(SpeedPreset.Fast);
		AssetsManager.Instance2.GetLoadingProgressSnapshot().SetAllocatedAssetBundleRange(0f, 1f);
		AssetsManager.Instance2.DownloadQueuedAssetBundles(onCardPoolDownloadCompleted, onCardsDownloadFailed, false);
	}

	
	
	/// <summary>
	/// Fetches only the currently visible cards. It neither waits for an idle manager nor frees any
	/// cards, queues with finishDownloadAndProceed, and shares the card pool callbacks with the
	/// pool routine.
	/// </summary>
	private IEnumerator DownloadVisibleCardsRoutine()
	{
		AssetsManager.Instance2.GetLoadingProgressSnapshot().InitializeWithWeightAndMaximum(0);
		CommonUserInterface.Instance.ShowConnectingAnimationWithProgress(96);
		yield return new WaitForSeconds(0.2f);
		List<IncrementSettings> ambessaStructs = CardCarousel.Instance.GetVisibleCards();
		for (int i = 0; i < ambessaStructs.Count; i++)
		{
			int itemDirectoryIndex = ambessaStructs[i].MinValue;
			int libraryCardCachesIndex = AssetLookup.GetCardIdForCardBodyVariation(ambessaStructs[i].MinValue);
			if (libraryCardCachesIndex >= 0)
			{
				itemDirectoryIndex = libraryCardCachesIndex;
			}
			AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleCollectableCard, itemDirectoryIndex, -1,
				DownloadAction.finishDownloadAndProceed);
		}
		AssetsManager.Instance2.GetLoadingProgressSnapshot().SetType(SpeedPreset.Fast);
		AssetsManager.Instance2.GetLoadingProgressSnapshot().SetAllocatedAssetBundleRange(0f, 1f);
		AssetsManager.Instance2.DownloadQueuedAssetBundles(onCardPoolDownloadCompleted, onCardsDownloadFailed, false);
	}

	
	
	private IEnumerator ReopenCardOptionsRoutine()
	{
		// The popup reopens only after a half second delay.
		yield return new WaitForSeconds(0.5f);
		OnPopupCardOptionsReopen();
	}

	
	
	private IEnumerator InitializeAssetFolderRoutine()
	{
		// The cutscene's MyThemeId is cast to AnthologyKind to select the folder.
		AssetsManager.Instance2.InitializeAssetBundleFolder((AnthologyKind)cutsceneData.MyThemeId, onAssetFolderInitialized, onCutscenePreloadFailed);
		yield return null;
	}

	
	
	/// <summary>
	/// Queue order: the cutscene view, the main story pack, up to two extra packs, the required
	/// pack, and finally the activate entry after all of them.
	/// </summary>
	private IEnumerator PreloadCutsceneRoutine()
	{
		AssetsManager.Instance2.GetLoadingProgressSnapshot().InitializeWithWeightAndMaximum(0);
		CommonUserInterface.Instance.ShowConnectingAnimationWithProgress(96);
		yield return new WaitForSeconds(0.2f);
		AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleCutsceneView, -1, -1,
			DownloadAction.finishDownloadAndProceed, false, true);
		AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStoryAssetPack, cutsceneData.GetAnthologyIndex(), cutsceneData.GetPackIndex(),
			DownloadAction.finishDownloadAndProceed, false, true);
		// An extra pack is queued only when both of its indices are 0 or more and its item list is
		// not empty. The second extra pack follows the same rule.
		if (cutsceneData.GetExtraAnthologyIndex() >= 0 && cutsceneData.GetExtraPackIndex() >= 0 && cutsceneData.extraPackItems.Length > 0)
		{
			AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStoryAssetPack, cutsceneData.GetExtraAnthologyIndex(), cutsceneData.GetExtraPackIndex(),
				DownloadAction.finishDownloadAndProceed, true, true);
		}
		if (cutsceneData.GetExtraAnthologyIndex2() >= 0 && cutsceneData.GetExtraPackIndex2() >= 0 && cutsceneData.extraPackItems2.Length > 0)
		{
			AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStoryAssetPack, cutsceneData.GetExtraAnthologyIndex2(), cutsceneData.GetExtraPackIndex2(),
				DownloadAction.finishDownloadAndProceed, true, true);
		}
		if (cutsceneData.GetRequiredAnthologyIndex() >= 0 && cutsceneData.GetRequiredPackIndex() >= 0)
		{
			// The required pack goes through QueueAssetBundleDownloadNoSkip, and its last argument
			// is the current result of PlatformChecks.IsSafeToRunNow().
			AssetsManager.Instance2.QueueAssetBundleDownloadNoSkip(AssetBundleKind.AssetBundleStoryAssetPack, cutsceneData.GetRequiredAnthologyIndex(), cutsceneData.GetRequiredPackIndex(),
				DownloadAction.finishDownloadAndProceed, true, true, false, null, -1, "", false, PlatformChecks.IsSafeToRunNow());
		}
		AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStoryAssetPackActivate, 0, 0,
			DownloadAction.finishDownloadAndProceed, false);
		AssetsManager.Instance2.GetLoadingProgressSnapshot().SetType(SpeedPreset.Fast);
		AssetsManager.Instance2.GetLoadingProgressSnapshot().SetAllocatedAssetBundleRange(0f, 1f);
		AssetsManager.Instance2.DownloadQueuedAssetBundles(onCutscenePreloadSuccess, onCutscenePreloadFailed, false);
	}
}
