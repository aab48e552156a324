/*
 * Lets a player turn a story card's environment into the loading-screen theme, running one request
 * at a time through static state. A request is built from card data, rejected if it needs video,
 * and accepted at once if it already matches the cached theme. Otherwise ApplyLoadingTheme pauses
 * other asset work and starts a coroutine that waits for the asset pipeline to go idle. The
 * coroutine then initializes a bundle folder, queues the pack download and handles the result
 * through dispatcher events. Success hands the environments to LoadingEnvironmentCache, saves the
 * account and cleans up; failures auto-retry up to AppConfig.PageSize times before a retry popup.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class LoadingThemeController
{
	private const string FolderInitializedEvent = "OnLoadingThemeSelectorFolderInitialized";

	private const string FolderFailedEvent = "OnLoadingThemeSelectorFolderFailed";

	private const string DownloadSuccessEvent = "OnLoadingThemeSelectorDownloadSuccess";

	private const string DownloadFailedEvent = "OnLoadingThemeSelectorDownloadFailed";

	private const string LogPrefix = "[LoadingTheme] ";

	private const float PipelineWaitTimeout = 20f;

	private const string DevRootName = "_Dev";

	/// <summary>
	/// Re-entry guard: true from the start of a download until EndLoading, and while true both
	/// ApplyLoadingTheme overloads return at once.
	/// </summary>
	private static bool isLoading;

	/// <summary>
	/// Request being downloaded; the event handlers read it, so it must be set before
	/// SubscribeEvents and stays non-null until EndLoading clears it.
	/// </summary>
	private static TextRecord currentRequest;

	private static SceneLobbyManager2 lobbyManager;

	/// <summary>
	/// Lobby's block-download flag as it was before loading, put back by EndLoading.
	/// </summary>
	private static bool previousBlockDownload;

	/// <summary>
	/// Auto-retries made for the current request; OnDownloadSuccess and the retry popup reset it to
	/// 0.
	/// </summary>
	private static int downloadWaitCount;

	/// <summary>
	/// Kept after a failure so the retry popup's button can run the same request again.
	/// </summary>
	private static TextRecord lastFailedRequest;

	/// <summary>
	/// Uses the same checks as ApplyLoadingTheme's rejection branches, but any exception gives
	/// false instead of a failure popup.
	/// </summary>
	public static bool IsThemeUsable(TextRecord request)
	{
		try
		{
			if (request == null || request.Title == null || request.Title.Length == 0 || request.Detail == null || request.Detail.Length == 0)
			{
				return false;
			}
			return !LoadingThemeController.NeedsVideo(request);
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
			return false;
		}
	}

	/// <summary>
	/// Returns null when the card has no stat entry or no environment title, and the caller shows
	/// the not-usable popup. A non-empty AssetLookup environment id replaces the table title. A
	/// supplementary pack index of 0 or more replaces the episode value. Example: eps value 3 and
	/// pack index 7 give Detail "abs3asp7". BaseIndex 4 gives RecordVersion 5.
	/// </summary>
	public static TextRecord BuildThemeRequest(int cardId)
	{
		IncrementSettings settings = CardCarousel.Instance.FindStatByIdBis(cardId);
		if (settings == null)
		{
			return null;
		}
		TextRecord request = new TextRecord();
		request.Title = JsonRecordTable.Instance.ReadEnvText(cardId);
		string text = AssetLookup.GetEnvironmentIdForCardBody(cardId);
		if (text != null && text.Length > 0)
		{
			request.Title = text;
		}
		if (request.Title == null || request.Title.Length == 0)
		{
			return null;
		}
		request.SectionCount = 2;
		request.Category = settings.DisplayName;
		request.BaseIndex = JsonRecordTable.Instance.ReadAntCount(cardId);
		request.RecordVersion = request.BaseIndex + 1;
		int num = JsonRecordTable.Instance.ReadEpiValue(cardId);
		int num2 = AssetLookup.GetSupplementaryPackIndex(cardId);
		if (num2 >= 0)
		{
			num = num2;
		}
		request.Detail = "abs" + JsonRecordTable.Instance.ReadEpsValue(cardId).ToString() + "asp" + num.ToString();
		request.Placement = settings;
		return request;
	}

	/// <summary>
	/// Must run before WaitForAssetPipeline starts, because the folder and download calls report
	/// only through these events.
	/// </summary>
	private static void SubscribeEvents()
	{
		EventDispatcher.Instance.Subscribe(LoadingThemeController.FolderInitializedEvent, new UnityAction(LoadingThemeController.OnFolderInitialized));
		EventDispatcher.Instance.Subscribe(LoadingThemeController.FolderFailedEvent, new UnityAction(LoadingThemeController.OnDownloadFailed));
		EventDispatcher.Instance.Subscribe(LoadingThemeController.DownloadSuccessEvent, new UnityAction(LoadingThemeController.OnDownloadSuccess));
		EventDispatcher.Instance.Subscribe(LoadingThemeController.DownloadFailedEvent, new UnityAction(LoadingThemeController.OnDownloadFailed));
	}

	private static void ShowNotUsablePopup()
	{
		CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("cardoptionsloadingthemevideo"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
	}

	/// <summary>
	/// An empty title or detail, a video need, or an exception leads to a popup rather than a
	/// download. An exception after the download state is set goes to OnDownloadFailed, which may
	/// auto-retry.
	/// </summary>
	public static void ApplyLoadingTheme(TextRecord request)
	{
		try
		{
			if (LoadingThemeController.isLoading)
			{
				return;
			}
			if (request == null || request.Title == null || request.Title.Length == 0 || request.Detail == null || request.Detail.Length == 0)
			{
				LoadingThemeController.ShowNotUsablePopup();
			}
			else if (LoadingThemeController.NeedsVideo(request))
			{
				GameUtils.LogDebugIfEnabledFlag("[LoadingTheme] not usable: " + request.Title + " needs video");
				LoadingThemeController.ShowNotUsablePopup();
			}
			else if (LoadingEnvironmentCache.MatchesRegistryEntry(request))
			{
				GameUtils.LogDebugIfEnabledFlag("[LoadingTheme] already the loading theme: " + request.Title);
				LoadingEnvironmentCache.SetThemeActive(true);
				// Saves only when LossCount actually changes, so choosing the current theme again
				// does not rewrite the account.
				if (1 != Account.Instance2.LossCount)
				{
					Account.Instance2.LossCount = 1;
					Account.Instance2.SaveAll();
				}
				CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("congratstitle"), LocalizationManager2.Instance.GetLocalizedText("cardoptionsloadingthemedone"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0.15f, 28);
			}
			else
			{
				// From here until EndLoading, the lobby's missing-asset downloads are blocked, the
				// profile themes loader is stopped and the asset manager's running operations are
				// cancelled, so the pack download has the pipeline to itself.
				TextRecord textRecord = request;
				LoadingThemeController.isLoading = true;
				LoadingThemeController.currentRequest = textRecord;
				LoadingThemeController.downloadWaitCount = 0;
				LoadingThemeController.SubscribeEvents();
				AssetsManager.Instance2.GetLoadingProgressSnapshot().SetProgress(0);
				CommonUserInterface.Instance.ShowConnectingAnimationWithProgress(96);
				LoadingThemeController.lobbyManager = UnityEngine.Object.FindObjectOfType<SceneLobbyManager2>();
				if (null != LoadingThemeController.lobbyManager)
				{
					LoadingThemeController.previousBlockDownload = LoadingThemeController.lobbyManager.GetBlockDownloadMissingLowPreview2Assets();
					LoadingThemeController.lobbyManager.SetBlockDownloadMissingLowPreview2Assets(true);
				}
				EventDispatcher.Instance.Dispatch("OnLiveProfileThemesLoaderStop", 0f);
				AssetsManager.Instance2.ForceStopAllOperations();
				GameUtils.LogDebugIfEnabledFlag("[LoadingTheme] downloading " + textRecord.Detail + " for " + textRecord.Title);
				CommonUserInterface.Instance.StartCoroutine(LoadingThemeController.WaitForAssetPipeline());
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
			LoadingThemeController.OnDownloadFailed();
		}
	}

	/// <summary>
	/// Scans the managers in array order and returns the first front- or back-list environment
	/// whose GameObject name matches exactly; destroyed or null entries are skipped.
	/// </summary>
	private static StoryEnvironmentManager FindEnvironment(SceneStoryAssetPackManager[] packManagers, string environmentName, bool backList)
	{
		for (int i = 0; i < packManagers.Length; i++)
		{
			List<StoryEnvironmentManager> list = (!backList) ? packManagers[i].environmentsFrontList : packManagers[i].environmentsBackList;
			if (list != null)
			{
				for (int j = 0; j < list.Count; j++)
				{
					if (null != list[j] && list[j].gameObject.name.Equals(environmentName))
					{
						return list[j];
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// A non-empty Summary, or any tag containing "layervideo" in any letter case, marks the theme
	/// as needing video.
	/// </summary>
	private static bool NeedsVideo(TextRecord request)
	{
		if (request.Summary != null && request.Summary.Length > 0)
		{
			return true;
		}
		for (int i = 0; i < request.Tags.Count; i++)
		{
			if (request.Tags[i] != null && request.Tags[i].ToLowerInvariant().Contains("layervideo"))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Checks the guard before building the request, so card data is not read while a download is
	/// running.
	/// </summary>
	public static void ApplyLoadingTheme(int cardId)
	{
		try
		{
			if (LoadingThemeController.isLoading)
			{
				return;
			}
			TextRecord request = LoadingThemeController.BuildThemeRequest(cardId);
			if (request == null)
			{
				LoadingThemeController.ShowNotUsablePopup();
				return;
			}
			LoadingThemeController.ApplyLoadingTheme(request);
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
			LoadingThemeController.OnDownloadFailed();
		}
	}

	/// <summary>
	/// Assumes failure (environmentMissing) unless TrySetLoadingTheme reports otherwise. The
	/// back-list match is found first, by name and then by mapping. The front environment is then
	/// looked up under the matched object's name, which may differ from the requested title when a
	/// mapping was used.
	/// </summary>
	private static void OnDownloadSuccess()
	{
		AssetLoadIssue issue = AssetLoadIssue.environmentMissing;
		LoadingThemeController.downloadWaitCount = 0;
		try
		{
			SceneStoryAssetPackManager[] array = UnityEngine.Object.FindObjectsOfType(typeof(SceneStoryAssetPackManager)) as SceneStoryAssetPackManager[];
			StoryEnvironmentManager storyEnvironmentManager = LoadingThemeController.FindEnvironment(array, LoadingThemeController.currentRequest.Title, true);
			if (null == storyEnvironmentManager)
			{
				storyEnvironmentManager = LoadingThemeController.FindEnvironmentByMapping(array, LoadingThemeController.currentRequest.Title);
			}
			if (null != storyEnvironmentManager)
			{
				StoryEnvironmentManager storyEnvironmentManager2 = LoadingThemeController.FindEnvironment(array, storyEnvironmentManager.gameObject.name, false);
				issue = LoadingEnvironmentCache.TrySetLoadingTheme(LoadingThemeController.currentRequest, storyEnvironmentManager, storyEnvironmentManager2);
			}
			else
			{
				GameUtils.LogDebugIfEnabled("[LoadingTheme] environment " + LoadingThemeController.currentRequest.Title + " not found in the downloaded pack " + LoadingThemeController.currentRequest.Detail);
			}
			// The pack managers are destroyed only after TrySetLoadingTheme has received the
			// environments, whatever the outcome.
			for (int i = 0; i < array.Length; i++)
			{
				if (null != array[i])
				{
					UnityEngine.Object.Destroy(array[i].gameObject);
				}
			}
			LoadingThemeController.DestroyDevRoots();
			CommonUserInterface.Instance.StartCoroutine(LoadingThemeController.UnloadUnusedAssetsRoutine());
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
			issue = AssetLoadIssue.notResolvable;
		}
		// EndLoading runs before either popup, so the guard is already clear when the player can
		// act again.
		CommonUserInterface.Instance.HideConnectingAnimation();
		LoadingThemeController.EndLoading();
		if (issue == AssetLoadIssue.@set)
		{
			try
			{
				Account.Instance2.LossCount = 1;
				// Unlike the already-active branch, success always writes LossCount, consumes a
				// free change and saves. A save error is only logged and the done popup still
				// shows.
				global::LoadingThemeSubscription.ConsumeFreeChange();
				Account.Instance2.SaveAll();
			}
			catch (Exception ex)
			{
				GameUtils.LogException3(ex);
			}
			LoadingThemeController.ShowDonePopup();
		}
		else
		{
			LoadingThemeController.ShowNotUsablePopup();
		}
	}

	/// <summary>
	/// Goes through the public entry point again, so all checks re-run and the retry count starts
	/// at 0; nothing happens if a load is already running.
	/// </summary>
	private static void RetryLastFailed()
	{
		if (LoadingThemeController.lastFailedRequest == null)
		{
			return;
		}
		LoadingThemeController.ApplyLoadingTheme(LoadingThemeController.lastFailedRequest);
	}

	/// <summary>
	/// Matches by the literal "_Dev", the same value as DevRootName. Errors are logged only, so the
	/// success path continues.
	/// </summary>
	private static void DestroyDevRoots()
	{
		try
		{
			GameObject[] rootGameObjects = SceneManager.GetActiveScene().GetRootGameObjects();
			for (int i = 0; i < rootGameObjects.Length; i++)
			{
				if (null != rootGameObjects[i] && rootGameObjects[i].name.Equals("_Dev"))
				{
					UnityEngine.Object.Destroy(rootGameObjects[i]);
				}
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
	}

	/// <summary>
	/// Sets the counter to the limit; TryAutoRetry's increment then exceeds it and gives false, so
	/// the retry popup shows at once.
	/// </summary>
	private static void FailWithoutRetry()
	{
		LoadingThemeController.downloadWaitCount = AppConfig.PageSize;
		LoadingThemeController.OnDownloadFailed();
	}

	private static void ShowDonePopup()
	{
		CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("congratstitle"), LocalizationManager2.Instance.GetLocalizedText("cardoptionsloadingthemedone"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
	}

	/// <summary>
	/// Reads only the record table and ignores the AssetLookup overrides used by BuildThemeRequest.
	/// It needs an environment title, an eps value of at least 0 and an epi value above 0.
	/// </summary>
	public static bool CanLoadTheme(int cardId)
	{
		try
		{
			string text = JsonRecordTable.Instance.ReadEnvText(cardId);
			if (text == null || text.Length == 0)
			{
				return false;
			}
			return JsonRecordTable.Instance.ReadEpsValue(cardId) >= 0 && JsonRecordTable.Instance.ReadEpiValue(cardId) > 0;
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
			return false;
		}
	}

	/// <summary>
	/// Reached from both failure events and from exceptions. Only a failure during an active
	/// request is retried or offered the retry popup. Outside a load it only cleans up and shows
	/// the plain error popup.
	/// </summary>
	private static void OnDownloadFailed()
	{
		GameUtils.LogDebugIfEnabled("[LoadingTheme] environment download failed");
		bool flag = LoadingThemeController.isLoading && LoadingThemeController.currentRequest != null;
		if (flag && LoadingThemeController.TryAutoRetry())
		{
			return;
		}
		CommonUserInterface.Instance.HideConnectingAnimation();
		if (flag)
		{
			LoadingThemeController.lastFailedRequest = LoadingThemeController.currentRequest;
			LoadingThemeController.EndLoading();
			// Logged once per request that gives up, not once per auto-retry.
			FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.cdnActiv.ToString(), ClientEventCode.dldFail.ToString(), AnalyticsEventId.cdnLbyToLdt.ToString(), false, false);
			LoadingThemeController.downloadWaitCount = 0;
			LoadingThemeController.ShowRetryPopup();
		}
		else
		{
			LoadingThemeController.EndLoading();
			LoadingThemeController.ShowErrorPopup();
		}
	}

	/// <summary>
	/// Putting back the block flag and restarting the profile loader mirrors what ApplyLoadingTheme
	/// changed. The fields are cleared outside the try, so the guard is released even if
	/// unsubscribing throws.
	/// </summary>
	private static void EndLoading()
	{
		try
		{
			LoadingThemeController.UnsubscribeEvents();
			if (null != LoadingThemeController.lobbyManager)
			{
				LoadingThemeController.lobbyManager.SetBlockDownloadMissingLowPreview2Assets(LoadingThemeController.previousBlockDownload);
			}
			if (ProfileItem2.profileWindowActive)
			{
				EventDispatcher.Instance.Dispatch("OnLiveProfileThemesLoaderStart", 0f);
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
		LoadingThemeController.lobbyManager = null;
		LoadingThemeController.isLoading = false;
		LoadingThemeController.currentRequest = null;
	}

	private static void ShowRetryPopup()
	{
		CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("cdnerror"), LocalizationManager2.Instance.GetLocalizedText("retry"), new UnityAction(LoadingThemeController.RetryLastFailed), UiScreenId.popupCdnDownloadFailed, 0f, 28);
	}

	/// <summary>
	/// The counter goes up before the check. With a limit of 3, the first two failures retry and
	/// the third returns false. A retry reruns only the pipeline wait and folder step, not the
	/// request checks.
	/// </summary>
	private static bool TryAutoRetry()
	{
		LoadingThemeController.downloadWaitCount++;
		if (LoadingThemeController.downloadWaitCount >= AppConfig.PageSize)
		{
			return false;
		}
		try
		{
			GameUtils.LogDebugIfEnabledFlag("[LoadingTheme] auto retry " + LoadingThemeController.downloadWaitCount.ToString());
			AssetsManager.Instance2.GetLoadingProgressSnapshot().SetProgress(0);
			CommonUserInterface.Instance.StartCoroutine(LoadingThemeController.WaitForAssetPipeline());
			return true;
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
			return false;
		}
	}

	/// <summary>
	/// Waits for the end of one frame, then polls every 0.05 s for at most 20 s, about 400 polls.
	/// The wait is counted in steps, not clock time. It stops quietly if loading ended meanwhile. A
	/// pipeline still busy at the limit fails without retrying.
	/// </summary>
	private static System.Collections.IEnumerator WaitForAssetPipeline()
	{
		yield return new WaitForEndOfFrame();
		float num = 0f;
		while (LoadingThemeController.isLoading && (AssetsManager.Instance2.IsBusy() && num < PipelineWaitTimeout))
		{
			num += 0.05f;
			yield return new WaitForSeconds(0.05f);
		}
		if (!LoadingThemeController.isLoading)
		{
			yield break;
		}
		if (AssetsManager.Instance2.IsBusy())
		{
			GameUtils.LogDebugIfEnabled("[LoadingTheme] asset bundle pipeline still busy after " + PipelineWaitTimeout.ToString() + "s");
			LoadingThemeController.FailWithoutRetry();
			yield break;
		}
		try
		{
			// RecordVersion (BaseIndex + 1) is cast to AnthologyKind to choose the folder. The
			// result arrives through the folder events subscribed earlier.
			AssetsManager.Instance2.InitializeAssetBundleFolder((AnthologyKind)LoadingThemeController.currentRequest.RecordVersion, "OnLoadingThemeSelectorFolderInitialized", "OnLoadingThemeSelectorFolderFailed");
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
			LoadingThemeController.OnDownloadFailed();
		}
		yield break;
	}

	/// <summary>
	/// Queues the story pack, using the numbers ParseMglBeforeAsp and ParseMglAfterAsp take from
	/// Detail, then its activation step. Both run in one batch whose outcome is reported through
	/// the download events.
	/// </summary>
	private static void OnFolderInitialized()
	{
		try
		{
			AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStoryAssetPack, LoadingThemeController.currentRequest.ParseMglBeforeAsp(), LoadingThemeController.currentRequest.ParseMglAfterAsp(), DownloadAction.finishDownloadAndProceed, false, true, false, null, -1, false, string.Empty, false, false);
			AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStoryAssetPackActivate, 0, 0, DownloadAction.finishDownloadAndProceed, false, false, false, null, -1, false, string.Empty, false, false);
			AssetsManager.Instance2.GetLoadingProgressSnapshot().SetSpeedPreset(SpeedPreset.Fast);
			AssetsManager.Instance2.GetLoadingProgressSnapshot().SetProgressRange(0f, 1f);
			AssetsManager.Instance2.DownloadQueuedAssetBundles("OnLoadingThemeSelectorDownloadSuccess", "OnLoadingThemeSelectorDownloadFailed", false);
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
			LoadingThemeController.OnDownloadFailed();
		}
	}

	private static void UnsubscribeEvents()
	{
		EventDispatcher.Instance.UnsubscribeC(LoadingThemeController.FolderInitializedEvent, new UnityAction(LoadingThemeController.OnFolderInitialized));
		EventDispatcher.Instance.UnsubscribeC(LoadingThemeController.FolderFailedEvent, new UnityAction(LoadingThemeController.OnDownloadFailed));
		EventDispatcher.Instance.UnsubscribeC(LoadingThemeController.DownloadSuccessEvent, new UnityAction(LoadingThemeController.OnDownloadSuccess));
		EventDispatcher.Instance.UnsubscribeC(LoadingThemeController.DownloadFailedEvent, new UnityAction(LoadingThemeController.OnDownloadFailed));
	}

	private static void ShowErrorPopup()
	{
		CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("cdnerror"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupCdnDownloadFailed, 0f, 28);
	}

	/// <summary>
	/// Waits one frame so the Destroy calls in OnDownloadSuccess, which Unity defers to the end of
	/// the frame, are done before unused assets are unloaded.
	/// </summary>
	private static System.Collections.IEnumerator UnloadUnusedAssetsRoutine()
	{
		yield return null;
		yield return Resources.UnloadUnusedAssets();
		yield break;
	}

	/// <summary>
	/// Fallback when no back-list environment has the requested name: it returns the first
	/// back-list environment whose mappings list contains the name and logs the replacement.
	/// </summary>
	private static StoryEnvironmentManager FindEnvironmentByMapping(SceneStoryAssetPackManager[] packManagers, string environmentName)
	{
		for (int i = 0; i < packManagers.Length; i++)
		{
			if (packManagers[i].environmentsBackList != null)
			{
				for (int j = 0; j < packManagers[i].environmentsBackList.Count; j++)
				{
					StoryEnvironmentManager storyEnvironmentManager = packManagers[i].environmentsBackList[j];
					if (!(null == storyEnvironmentManager) && storyEnvironmentManager.mappings != null)
					{
						for (int k = 0; k < storyEnvironmentManager.mappings.Count; k++)
						{
							if (storyEnvironmentManager.mappings[k].Equals(environmentName))
							{
								GameUtils.LogDebugIfEnabled("[LoadingTheme] environment " + environmentName + " not found, replacing with " + storyEnvironmentManager.gameObject.name);
								return storyEnvironmentManager;
							}
						}
					}
				}
			}
		}
		return null;
	}
}
