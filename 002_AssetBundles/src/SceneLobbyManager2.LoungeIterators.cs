/*
 * Two hand-driven coroutine state machines nested in SceneLobbyManager2, each advancing one step
 * per MoveNext according to its state field and acting on the Owner manager. LobbyRoutine2
 * resets the loading snapshot, shows the progress animation, waits 0.2 s, then queues the lounge
 * bundles and starts one batch download whose outcome goes to the success and failure callbacks.
 * LobbyCleanupRoutine waits three frame ends, destroys lounge objects and bundle assets, clears
 * the Owner's lists and flags, and frees memory. If the lounge had been ready, it then polls each
 * frame, for at most 180 frames, before possibly reopening the skin shop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class SceneLobbyManager2 : MonoBehaviour
{
	private sealed partial class LobbyRoutine2 : IEnumerator<object>, IEnumerator, IDisposable
	{
		/// <summary>
		/// Returns whatever the last MoveNext stored; Unity treats it as the yield instruction for
		/// the next resume.
		/// </summary>
		object IEnumerator<object>.Current
		{
			[System.Diagnostics.DebuggerHidden]
			get
			{
				return current;
			}
		}

		object IEnumerator.Current
		{
			[System.Diagnostics.DebuggerHidden]
			get
			{
				return current;
			}
		}

		/// <summary>
		/// State is set to -1 before each step's work, so a later call with no new state falls to
		/// default and returns false. Step 1 returns false, so the routine ends once the download
		/// has started.
		/// </summary>
		bool IEnumerator.MoveNext()
		{
			int num = state;
			SceneLobbyManager2 sceneLobbyManager = owner;
			switch (num)
			{
			default:
				return false;
			case 0:
				state = -1;
				AssetsManager.Instance2.GetLoadingProgressSnapshot().ResetProgress(0);
				CommonUserInterface.Instance.ShowConnectingAnimationWithProgress(96);
				current = new WaitForSeconds(0.2f);
				state = 1;
				return true;
			case 1:
				state = -1;
				// The pack-activate bundle is queued only when TryQueueLoungeDownloads returns a
				// count above zero.
				if (sceneLobbyManager.TryQueueLoungeDownloads(Account.Instance2.ResolveCurrentStory()) > 0)
				{
					AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStoryAssetPackActivate, 0, 0, DownloadAction.finishDownloadAndProceed);
				}
				// The lounge and profile pack bundles are keyed by ResolveAssetIndexNonNegative() of the current
				// header; the lounge uses finishDownloadAndProceed while both profile bundles use
				// startDownloadAndProceed.
				AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleAnthologyLounge, sceneLobbyManager.currentAnthology.header.ResolveAssetIndexNonNegative(), -1, DownloadAction.finishDownloadAndProceed);
				AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleProfileData5, 0, -1, DownloadAction.startDownloadAndProceed);
				AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleProfilePack, sceneLobbyManager.currentAnthology.header.ResolveAssetIndexNonNegative(), -1, DownloadAction.startDownloadAndProceed);
				AssetsManager.Instance2.QueueCustomEffectsBundles(sceneLobbyManager.currentAnthology.header);
				if (!Account.Instance2.IsStoryFlagSet(73))
				{
					AssetsManager.Instance2.QueueFrameContainerBundle(0);
				}
				sceneLobbyManager.QueueFaderDownload();
				// When ResolveAssetIndexNonNegative() differs from the header's own index, effects for the header
				// found at that index are queued as well, so both headers' effects are requested.
				if (sceneLobbyManager.currentAnthology.header.ResolveAssetIndexNonNegative() != sceneLobbyManager.currentAnthology.header.index)
				{
					AssetsManager.Instance2.QueueCustomEffectsBundles(AssetLookup.FindAnthologyHeaderForIndex(sceneLobbyManager.currentAnthology.header.ResolveAssetIndexNonNegative()));
				}
				AssetsManager.Instance2.GetLoadingProgressSnapshot().SetSpeed(SpeedPreset.Fast);
				AssetsManager.Instance2.GetLoadingProgressSnapshot().SetRange(0f, 1f);
				// Everything queued above goes out as one batch.
				AssetsManager.Instance2.DownloadQueuedAssetBundles(onLobbyLoungeAssetsDownloadSuccess, onLobbyLoungeAssetsDownloadFailed);
				return false;
			}
		}

		[System.Diagnostics.DebuggerHidden]
		void IEnumerator.Reset()
		{
			throw new NotSupportedException();
		}
	}

	private sealed class LobbyCleanupRoutine : IEnumerator<object>, IEnumerator, IDisposable
	{
		private int state;

		private object current;

		public SceneLobbyManager2 Owner;

		/// <summary>
		/// Counts polling frames in step 4 so the wait ends after 180 frames.
		/// </summary>
		private int elapsedFrames;

		object IEnumerator<object>.Current
		{
			[System.Diagnostics.DebuggerHidden]
			get
			{
				return current;
			}
		}

		object IEnumerator.Current
		{
			[System.Diagnostics.DebuggerHidden]
			get
			{
				return current;
			}
		}

		/// <summary>
		/// The routine begins at step 0.
		/// </summary>
		[System.Diagnostics.DebuggerHidden]
		public LobbyCleanupRoutine(int initialState)
		{
			state = initialState;
		}

		[System.Diagnostics.DebuggerHidden]
		void IDisposable.Dispose()
		{
		}

		/// <summary>
		/// Steps 0 to 2 each yield WaitForEndOfFrame, so teardown in step 3 runs only after three
		/// frame ends.
		/// </summary>
		bool IEnumerator.MoveNext()
		{
			int num = state;
			SceneLobbyManager2 sceneLobbyManager = Owner;
			switch (num)
			{
			default:
				return false;
			case 0:
				state = -1;
				current = new WaitForEndOfFrame();
				state = 1;
				return true;
			case 1:
				state = -1;
				current = new WaitForEndOfFrame();
				state = 2;
				return true;
			case 2:
				state = -1;
				current = new WaitForEndOfFrame();
				state = 3;
				return true;
			case 3:
			{
				state = -1;
				// Lounge bundle assets are destroyed only when GetSceneLoungeManager(0) returns a
				// non-null object.
				if (null != AssetsManager.Instance2.GetSceneLoungeManager(0))
				{
					AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAnthologyLounge);
				}
				for (int i = 0; i < sceneLobbyManager.backEnvironmentList.Count; i++)
				{
					// Null entries are skipped; both lists are cleared afterwards so no destroyed
					// references stay behind.
					if (null != sceneLobbyManager.backEnvironmentList[i])
					{
						UnityEngine.Object.Destroy(sceneLobbyManager.backEnvironmentList[i].gameObject);
					}
				}
				for (int j = 0; j < sceneLobbyManager.frontEnvironmentList.Count; j++)
				{
					if (null != sceneLobbyManager.frontEnvironmentList[j])
					{
						UnityEngine.Object.Destroy(sceneLobbyManager.frontEnvironmentList[j].gameObject);
					}
				}
				sceneLobbyManager.backEnvironmentList.Clear();
				sceneLobbyManager.frontEnvironmentList.Clear();
				sceneLobbyManager.lookEntries.Clear();
				AssetsManager.Instance2.lobbyLoungeNpcAssets.Clear();
				sceneLobbyManager.UnloadAudioBundles();
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleNpcAnimationPack);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleCustomFader);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleCustomEffects);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleFrameContainer);
				if (null != AssetsManager.Instance2.profileDataAsset)
				{
					AssetsManager.Instance2.profileDataAsset.ResetShardLists();
				}
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleProfilePack);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleProfileData5);
				// Collecting first lets objects released above be freed before UnloadUnusedAssets
				// scans for unreferenced assets.
				System.GC.Collect();
				Resources.UnloadUnusedAssets();
				sceneLobbyManager.isLoungeLoading = false;
				SceneLoungeManager.SetPendingLoungeCharacter(null);
				SceneLoungeManager.SetPendingLoungeLook(null);
				// Read before the flags are cleared; if it was false the routine ends here without
				// polling.
				bool wasLoungeReady = sceneLobbyManager.isLoungeReady;
				sceneLobbyManager.isLoungeReady = false;
				sceneLobbyManager.isLoungeCollapsed = false;
				sceneLobbyManager.RefreshSkinShopNewSkinsBadge();
				if (!wasLoungeReady)
				{
					return false;
				}
				elapsedFrames = 0;
				break;
			}
			case 4:
				state = -1;
				break;
			}
			// Yields null once per pass while the lounge screen is on top or the fader is busy;
			// with a fader that stays busy, the 180th pass raises elapsedFrames to 180 and the
			// next call moves on.
			if ((ScreenStack.PeekScreen() == UiScreenId.screenLounge || (null != CommonUserInterface.Instance.GetFader() && CommonUserInterface.Instance.GetFader().IsBusy())) && elapsedFrames < 180)
			{
				int num2 = elapsedFrames;
				elapsedFrames = num2 + 1;
				current = null;
				state = 4;
				return true;
			}
			// The shop is reopened only when the lobby screen is on top after the wait; otherwise
			// the routine just ends.
			if (ScreenStack.PeekScreen() == UiScreenId.screenLobby)
			{
				SkinShopItem.ArmScrollRestoreForReopen();
				sceneLobbyManager.OnSkinShopClick();
			}
			return false;
		}

		[System.Diagnostics.DebuggerHidden]
		void IEnumerator.Reset()
		{
			throw new NotSupportedException();
		}
	}
}
