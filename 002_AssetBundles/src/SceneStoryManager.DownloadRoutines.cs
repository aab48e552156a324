/*
 * Coroutines that either prepare a screen by queuing asset bundle downloads or free bundle assets
 * after a screen is left. Each download routine resets the loading progress, shows the connecting
 * animation, waits 0.2 s, queues bundles on AssetsManager.Instance2, sets a speed preset, zeroes
 * autoReaderTimer and starts the queue with that screen's success and failure callbacks. The CDN
 * routines wait, call ShowConnectingAnimation(0) and hand off to the matching handler. Lounge
 * bundles queued here are freed in LoadStoryStateMachine and avatar bundles in
 * AvatarUnloadRoutine, which use the same fader ids (100 and 1) and the same story flag 73 check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class SceneStoryManager : MonoBehaviour {
    public enum Season {
        spring,
        summer,
        autumn,
        winter
    };

	/// <summary>
	/// Waits three frames, then up to 10 more while the lounge screen is still on top, then
	/// destroys lounge, fader and profile data assets and clears IsChapterLoadPending.
	/// </summary>
	private IEnumerator LoadStoryStateMachine() {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        int counter = 0;
        // The counter caps the wait, so cleanup still runs after 10 frames even if the lounge
        // never leaves the top of the stack.
        while (ScreenStack.PeekScreen() == UiScreenId.screenLounge && counter < 10) {
            counter++;
            yield return null;
        }
        QueueDialogPendingNpcs();
        RemoveStaleLoungeNpcs();
        if (null != AssetsManager.Instance2.GetSceneLoungeManager(0)) {
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAnthologyLounge, -1);
        }
        PurgeDestroyedLoungeAssets();
        ReleaseUnusedNpcAssets();
        // The frame container is destroyed when flag 73 is set, while LoungeDownloadRoutine queues
        // it only when that flag is not set.
        if (Account.Instance2.IsStoryFlagSet(73)) {
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleFrameContainer, -1);
        }
        DestroyCustomFaderAssets(100);
        AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleProfileData5, -1);
        // The managed garbage collection runs first, so references released by the destroy calls
        // above are gone before Unity looks for unused assets.
        GC.Collect();
        Resources.UnloadUnusedAssets();
        // Cleared only after all unloading is done, so the pending state covers the whole cleanup.
        IsChapterLoadPending = false;
    }
	
	private IEnumerator LoungeDownloadRoutine() {
		if (null != storyInterfaceHeaderManager) {
			storyInterfaceHeaderManager.Hide();
		}
		AssetsManager.Instance2.GetLoadingProgressSnapshot().SetProgress(0);
		CommonUserInterface.Instance.ShowConnectingAnimationWithProgress(96);
		yield return new WaitForSeconds(0.2f);
		// The activate pack is queued only when the story has asset packs, unlike
		// DownloadWaitIterator, which always queues it.
		if(QueueLoungeLookPackDownloads() > 0) AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStoryAssetPackActivate, 0, 0, DownloadAction.finishDownloadAndProceed);
		AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleAnthologyLounge, anthology.header.GetLoungeIndex(), -1, DownloadAction.finishDownloadAndProceed);
		AssetsManager.Instance2.QueueCustomEffectsBundles(anthology.header);
		if (null != AssetsManager.Instance2.lobbyDataAsset && AssetsManager.Instance2.lobbyDataAsset.RequiresProfileData()) {
			AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleProfileData5, 0, -1, DownloadAction.startDownloadAndProceed);
		}
		if(!Account.Instance2.IsStoryFlagSet(73)) AssetsManager.Instance2.QueueFrameContainerBundle(0);
		QueueCustomFaderDownload(100);
		// When the lounge belongs to a different anthology header, that header's custom effects
		// are queued as well as the current one's.
		if(anthology.header.GetLoungeIndex() != anthology.header.index)
		{
			AssetsManager.Instance2.QueueCustomEffectsBundles(AssetLookup.FindAnthologyHeaderForIndex(anthology.header.GetLoungeIndex()));
		}
		AssetsManager.Instance2.GetLoadingProgressSnapshot().SetSpeedPreset(SpeedPreset.Fast);
		autoReaderTimer = 0.0f;
		AssetsManager.Instance2.DownloadQueuedAssetBundles(onLoungeScreenAssetsDownloadSuccess, onLoungeScreenAssetsDownloadFailed);
	}
	
	/// <summary>
	/// The 0.25 s wait and end of frame come before the connecting animation call and
	/// HandleLoungeRequest.
	/// </summary>
	private IEnumerator DelayedCompletionRoutine() {
		yield return new WaitForSeconds(0.25f);
		yield return new WaitForEndOfFrame();
		CommonUserInterface.Instance.ShowConnectingAnimation(0);
		HandleLoungeRequest();
	}
	
	/// <summary>
	/// Same timing as DelayedCompletionRoutine, then continues into the avatar screen success
	/// handler.
	/// </summary>
	private IEnumerator AvatarScreenCdnRoutine() {
		yield return new WaitForSeconds(0.25f);
		yield return new WaitForEndOfFrame();
		CommonUserInterface.Instance.ShowConnectingAnimation(0);
		OnGetCdnDataForAvatarScreenSuccess();
	}
	
	/// <summary>
	/// Queues only the story asset pack activate bundle and uses the Normal speed preset rather
	/// than Fast.
	/// </summary>
	private IEnumerator DownloadWaitIterator() {
		AssetsManager.Instance2.GetLoadingProgressSnapshot().SetProgress(0);
		CommonUserInterface.Instance.ShowConnectingAnimationWithProgress(96);
		yield return new WaitForSeconds(0.2f);
		AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStoryAssetPackActivate, 0, 0, DownloadAction.finishDownloadAndProceed);
		//download the on demand resources
		AssetsManager.Instance2.GetLoadingProgressSnapshot().SetSpeedPreset(SpeedPreset.Normal);
		autoReaderTimer = 0.0f;
		AssetsManager.Instance2.DownloadQueuedAssetBundles(onOnDemandResourcesDownloadSuccess, onOnDemandResourcesDownloadFailed);
	}
		
	/// <summary>
	/// Same timing as DelayedCompletionRoutine, then continues into the on-demand success handler.
	/// </summary>
	private IEnumerator OnDemandCdnRoutine() {
		yield return new WaitForSeconds(0.25f);
		yield return new WaitForEndOfFrame();
		CommonUserInterface.Instance.ShowConnectingAnimation(0);
		OnGetCdnDataBeforeOnDemandSuccess();
	}
	
	private IEnumerator AvatarScreenDownloadRoutine() {
		if (null != storyInterfaceHeaderManager) {
			storyInterfaceHeaderManager.Hide();
		}
		AssetsManager.Instance2.GetLoadingProgressSnapshot().SetProgress(0);
		// The progress animation is skipped when the top screen already shows a popup.
		if (!CommonUserInterface.Instance.AnyGenericPopupIsActive()) {
			CommonUserInterface.Instance.ShowConnectingAnimationWithProgress(96);
		}
		yield return new WaitForSeconds(0.2f);
		// Avatar packs come from three header lists and three lists on the active story's avatar
		// progress; GetActiveStory2(-1) is called again on each loop test and each queue call.
		for (int i = 0; i < anthology.header.avatarScreenAvatarPacks.Count; i++) {
			AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleAvatarPack, anthology.header.avatarScreenAvatarPacks[i], -1, DownloadAction.startDownloadAndProceed);
		}
		for (int i = 0; i < anthology.header.avatarScreenAvatarPacks1.Count; i++) {
			AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleAvatarPack, anthology.header.avatarScreenAvatarPacks1[i], -1, DownloadAction.startDownloadAndProceed);
		}
		for (int i = 0; i < anthology.header.avatarScreenAvatarPacks2.Count; i++) {
			AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleAvatarPack, anthology.header.avatarScreenAvatarPacks2[i], -1, DownloadAction.startDownloadAndProceed);
		}
		for (int i = 0; i < Account.Instance2.GetActiveStory2(-1).Body.PackIds.Count; i++) {
			AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleAvatarPack, Account.Instance2.GetActiveStory2(-1).Body.PackIds[i], -1, DownloadAction.startDownloadAndProceed);
		}
		for (int i = 0; i < Account.Instance2.GetActiveStory2(-1).Body.BottomIds.Count; i++) {
			AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleAvatarPack, Account.Instance2.GetActiveStory2(-1).Body.BottomIds[i], -1, DownloadAction.startDownloadAndProceed);
		}
		for (int i = 0; i < Account.Instance2.GetActiveStory2(-1).Body.ShoesItemIds.Count; i++) {
			AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleAvatarPack, Account.Instance2.GetActiveStory2(-1).Body.ShoesItemIds[i], -1, DownloadAction.startDownloadAndProceed);
		}
		for (int i = 0; i < anthology.header.avatarScreenAvatarExtensionPacks.Count; i++) {
			AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleAvatarExtensionPack, anthology.header.avatarScreenAvatarExtensionPacks[i], -1, DownloadAction.startDownloadAndProceed);
		}
		// The anthology avatar bundle is queued after all packs and uses finishDownloadAndProceed,
		// unlike the packs.
		AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleAnthologyAvatar, anthology.header.GetLoungeIndex(), -1, DownloadAction.finishDownloadAndProceed);
		if(!Account.Instance2.IsStoryFlagSet(73)) AssetsManager.Instance2.QueueFrameContainerBundle(0);
		QueueCustomFaderDownload(1);
		AssetsManager.Instance2.GetLoadingProgressSnapshot().SetSpeedPreset(SpeedPreset.Fast);
		autoReaderTimer = 0.0f;
		AssetsManager.Instance2.DownloadQueuedAssetBundles(onAvatarScreenAssetsDownloadSuccess, onAvatarScreenAssetsDownloadFailed);
	}
	
	/// <summary>
	/// Waits three frames before freeing the avatar screen's frame container, fader 1 and anthology
	/// avatar assets.
	/// </summary>
	private IEnumerator AvatarUnloadRoutine() {
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		if(Account.Instance2.IsStoryFlagSet(73)) AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleFrameContainer, -1);
		DestroyCustomFaderAssets(1);
		if (null != AssetsManager.Instance2.GetSceneAvatarManager(0)) {
			// The anthology avatar is kept when the current chapter's asset pack sets
			// preloadAvatarScene; the chapter index must be valid for chapterAssetPacks or the
			// lookup throws.
			if (false == storyHeader.chapterAssetPacks[Account.Instance2.GetActiveStory2(-1).Header.GetCurrentProgressIndex()].preloadAvatarScene) {
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAnthologyAvatar, -1);
			}
		}
	}
	
	/// <summary>
	/// Starts Facebook initialization and then opens settings whether or not it finished.
	/// </summary>
	private IEnumerator FacebookInitRoutine() {
        CommonUserInterface.Instance.ShowConnectingAnimation(96);
        yield return new WaitForSeconds(0.5f);
        FacebookManager.Instance.InitializeFacebookManager();
        // Polls at most six times, 0.5 s apart, so with the first wait the routine gives up after
        // about 3.5 s.
        for(int i = 0; i < 6; i++)
		{
			if(FacebookManager.Instance.IsFacebookManagerInitialized())
			{
				break;
			}
			yield return new WaitForSeconds(0.5f);
		}
		CommonUserInterface.Instance.HideConnectingAnimation();
		bool enablePostEffects = anthology.header.enablePostEffects;
		CommonUserInterface.Instance.ShowSettings(false, enablePostEffects, true);
		// All audio is paused only when PauseVideoLayers returns true.
		if(PauseVideoLayers())
		{
			PauseAllAudio2();
		}
	}
	
	private IEnumerator AchievementTutorialPopupRoutine() {
        yield return new WaitForSeconds(1f);
        // Both popup buttons are given ResetAchievementAndSync, so either choice resets and syncs.
        CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("achievtutorial"), LocalizationManager2.Instance.GetLocalizedText("continue"), ResetAchievementAndSync, ResetAchievementAndSync, UiScreenId.popupTools, 0f, 28);
	}
	
	/// <summary>
	/// Only waits the given number of seconds, so a caller that yields this routine pauses for that
	/// long.
	/// </summary>
	private IEnumerator TimedWaitRoutine(float _resumeInSeconds) {
		yield return new WaitForSeconds(_resumeInSeconds);
	}
}
