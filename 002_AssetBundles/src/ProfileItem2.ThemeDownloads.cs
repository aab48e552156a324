/*
 * Downloads profile-theme asset bundles for previews, the player's own theme and other players'
 * themes, and frees unused assets after a theme trim. Each download coroutine pauses the
 * live-themes loader and polls AssetsManager until it is idle. It then waits 0.2 seconds and
 * re-checks the balance switch. If the switch is on, it clears its own state and stops. Otherwise
 * it polls for idle again, queues one bundle and hands the result to the success and failure
 * callbacks passed to DownloadQueuedAssetBundles.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class ProfileItem2 : MonoBehaviour
{
	/// <summary>
	/// Resets the loading progress and shows the connecting animation before any waiting, so the
	/// player sees activity while earlier loads finish.
	/// </summary>
	private IEnumerator DownloadProfileThemePreview(int _previewIndex)
	{
		AssetsManager.Instance2.GetLoadingProgressSnapshot().Reset(0);
		CommonUserInterface.Instance.ShowConnectingAnimationWithHint("", 0);
		// Pauses the live-themes loader during this download; only the skip branch below
		// dispatches the start event again.
		EventDispatcher.Instance.Dispatch(onLiveProfileThemesLoaderStop, 0f);
		// Polls every 0.05 seconds, so the bundle is never queued while another load is running.
		while (AssetsManager.Instance2.IsBusy())
		{
			yield return new WaitForSeconds(0.05f);
		}
		yield return new WaitForSeconds(0.2f);
		// Checked after the waits because the balance can switch themes off while this coroutine
		// is waiting.
		if (GameBalance.Instance != null && GameBalance.Instance.IsFdpptSet())
		{
			GameUtils.LogWarning2("ProfileItem2._DownloadProfileThemePreview(): public profile themes got disabled by the balance (fdppt) meanwhile, preview part " + _previewIndex.ToString() + " skipped");
			// Clears the preview state so that a later preview request starts fresh.
			this.downloadingPreviewPart = -1;
			this.isFavoritesLoaded = false;
			this.previewCoroutine = null;
			CommonUserInterface.Instance.HideConnectingAnimation();
			EventDispatcher.Instance.Dispatch(onLiveProfileThemesLoaderStart, 0f);
			yield break;
		}
		// Waits for idle a second time, since a load may have begun during the 0.2 second delay.
		while (AssetsManager.Instance2.IsBusy())
		{
			yield return new WaitForSeconds(0.05f);
		}
		AssetsManager.Instance2.QueuePublicProfileThemePreviewBundle(_previewIndex);
		// Syncs the progress snapshot to the queued bundle and sets it to span 0 to 1 before the
		// download starts.
		AssetsManager.Instance2.GetLoadingProgressSnapshot().SyncToQueue(SpeedPreset.Fast);
		AssetsManager.Instance2.GetLoadingProgressSnapshot().Resync(0f, 1f);
		AssetsManager.Instance2.DownloadQueuedAssetBundles(ProfileThemePreviewDownloadSuccess, ProfileThemePreviewDownloadFailed, false);
		// Cleared right after the hand-off, so a new preview can start while the callbacks are
		// still pending.
		this.previewCoroutine = null;
		yield break;
	}

	/// <summary>
	/// Runs without the connecting animation or a progress reset, unlike the other two download
	/// coroutines.
	/// </summary>
	private IEnumerator DownloadOtherPlayersPublicProfileTheme(int _index)
	{
		EventDispatcher.Instance.Dispatch(onLiveProfileThemesLoaderStop, 0f);
		this.isCollectingGift2 = true;
		while (AssetsManager.Instance2.IsBusy())
		{
			yield return new WaitForSeconds(0.05f);
		}
		yield return new WaitForSeconds(0.2f);
		if (GameBalance.Instance != null && GameBalance.Instance.IsFdpptSet())
		{
			GameUtils.LogWarning2("ProfileItem2._DownloadOtherPlayersPublicProfileTheme(): public profile themes got disabled by the balance (fdppt) meanwhile, theme " + _index.ToString() + " skipped");
			this.otherThemeCoroutine = null;
			this.downloadingThemeId = -1;
			this.pendingThemeProfile = null;
			this.ApplyOtherPlayersPublicProfileTheme(this.viewedProfile);
			yield break;
		}
		while (AssetsManager.Instance2.IsBusy())
		{
			yield return new WaitForSeconds(0.05f);
		}
		AssetsManager.Instance2.QueuePublicProfileThemeBundle(_index);
		this.otherThemeCoroutine = null;
		AssetsManager.Instance2.DownloadQueuedAssetBundles(OtherPlayerPublicProfileThemeDownloadSuccess, OtherPlayerPublicProfileThemeDownloadFailed, true);
		// Being busy right after the call is taken as the download having been accepted. If the
		// manager is idle, the request counts as refused, so the pending state is cleared and
		// RefreshOtherPlayerTheme shows the default art.
		if (AssetsManager.Instance2.IsBusy())
		{
			this.isThemeDownloading = true;
		}
		else
		{
			GameUtils.LogWarning2("ProfileItem2._DownloadOtherPlayersPublicProfileTheme(): the pipeline refused the download of theme " + _index.ToString() + ", the profile keeps the default art");
			this.downloadingThemeId = -1;
			this.pendingThemeProfile = null;
			this.ApplyOtherPlayersPublicProfileTheme(this.viewedProfile);
		}
		yield break;
	}

	private IEnumerator UpdateTopMatchRoutine()
	{
		// Waits one frame before unloading assets.
		yield return null;
		GameUtils.LogInfo2("ProfileItem2._UnloadUnusedAssetsAfterPublicProfileThemeTrim(): unloading unused assets after the theme trim");
		yield return Resources.UnloadUnusedAssets();
		// Set only after the unload has finished.
		this.isFriendsPageOpen = false;
		yield break;
	}

	private IEnumerator DownloadPublicProfileTheme(int _index)
	{
		AssetsManager.Instance2.GetLoadingProgressSnapshot().Reset(0);
		CommonUserInterface.Instance.ShowConnectingAnimationWithHint("", 0);
		EventDispatcher.Instance.Dispatch(onLiveProfileThemesLoaderStop, 0f);
		while (AssetsManager.Instance2.IsBusy())
		{
			yield return new WaitForSeconds(0.05f);
		}
		yield return new WaitForSeconds(0.2f);
		if (GameBalance.Instance != null && GameBalance.Instance.IsFdpptSet())
		{
			GameUtils.LogWarning2("ProfileItem2._DownloadPublicProfileTheme(): public profile themes are disabled by the balance (fdppt), theme " + _index.ToString() + " skipped");
			this.currentThemeId = -1;
			// Resets the page only when the skipped index is still the active request, so a newer
			// request's page is left alone.
			if (this.activeThemeRequestId == _index)
			{
				this.ResetPageState();
			}
			this.themeDownloadCoroutine = null;
			CommonUserInterface.Instance.HideConnectingAnimation();
			EventDispatcher.Instance.Dispatch(onLiveProfileThemesLoaderStart, 0f);
			yield break;
		}
		while (AssetsManager.Instance2.IsBusy())
		{
			yield return new WaitForSeconds(0.05f);
		}
		AssetsManager.Instance2.QueuePublicProfileThemeBundle(_index);
		AssetsManager.Instance2.GetLoadingProgressSnapshot().SyncToQueue(SpeedPreset.Fast);
		AssetsManager.Instance2.GetLoadingProgressSnapshot().Resync(0f, 1f);
		AssetsManager.Instance2.DownloadQueuedAssetBundles(PublicProfileThemeDownloadSuccess, PublicProfileThemeDownloadFailed, false);
		this.themeDownloadCoroutine = null;
		yield break;
	}
}
