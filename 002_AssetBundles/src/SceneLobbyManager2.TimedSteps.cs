/*
 * Drives the lobby's timed UI steps as coroutines. Filter grids are built on first use, then shown
 * one at a time. Backend and asset calls wait in 0.25-second polls until their manager is idle or
 * a time limit passes, then either start the request or clear their state flags. Focus items are
 * animated to a target scale before the logo backgrounds are hidden. The flags set here (pending,
 * loading, running, blocking) are shared with the success and failure callbacks that each request
 * names.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public partial class SceneLobbyManager2 : MonoBehaviour
{
    private IEnumerator EnablePager(Transform centerFilterItem)
    {
        // Waits for the end of the frame, so the filter item is activated only after the current
        // frame's UI updates have run. A null item ends the coroutine with no effect.
        yield return new WaitForEndOfFrame();
        if (centerFilterItem != null)
            centerFilterItem.GetComponent<FilterItem>().SetActiveFilter(true);
    }

    private IEnumerator RefreshGridLayoutIE(GameObject gridControllerGO)
    {
        yield return new WaitForEndOfFrame();
        // When the saved key is missing, the default is filterNew, so the layout toggle is skipped
        // and only the canvas update runs.
        if (PlayerPrefs.GetString("lastFilter", StoryFilter.filterNew.ToString()) == StoryFilter.filterFavorites.ToString())
        {
            // Turning the GridLayoutGroup off and on again makes the layout rebuild its children
            // for the favorites grid.
            gridControllerGO.GetComponent<GridLayoutGroup>().enabled = false;
            gridControllerGO.GetComponent<GridLayoutGroup>().enabled = true;
        }

        Canvas.ForceUpdateCanvases();
        yield return null;
    }

    IEnumerator ShowContent(StoryFilter filter = StoryFilter.filterNew)
    {
        // No need to do anything if we are on the search filter and 
        // there are no results. 
        if (StoryFilter.filterSearch == filter)
        {
            // Leaving here also skips the grid show/hide step below, so the previously shown grid
            // stays visible.
            if (!isSearchActive || searchResultIndices.Count == 0)
                yield break;

            CopySourceSlotsToDisplayed();
        }
        try
        {
            // Only the top-rated and explore filters show the recommended setup button, and only
            // they set isLeftPanelMoving.
            if (StoryFilter.filterTopRated == filter || StoryFilter.filterExplore == filter)
            {
                recommendedSetupButton.SetActive(true);
                isLeftPanelMoving = true;
            }
            else
            {
                recommendedSetupButton.SetActive(false);
                isLeftPanelMoving = false;
            }


            // Create new container 
            #region IF NO CONTAINER WITH THE FILTER EXISTS, CREATE ONE.

            if (IsGroupedFilter(filter) && IsFilterMatch(filter) && !filterGrids.Exists(x => null != x && x.GetComponent<GridController>().filter == filter))
                BuildGroupedParent(filter);

            // A plain grid is created once per filter, only when GameBalance.IsOciilSet() is true.
            // Search and grouped filters never get one here.
            if (GameBalance.Instance.IsOciilSet() && StoryFilter.filterSearch != filter && !IsGroupedFilter(filter) && !filterGrids.Exists(x => x.GetComponent<GridController>().filter == filter))
            {
                var container = Instantiate(smallItemParentPrefab, scrollView0Content);
                container.GetComponent<GridController>().filter = filter;
                filterGrids.Add(container);
                SpawnOfferwallRows(filter, container);
                container.GetComponent<GridController>().UpdateGrid();
                // set the content size
                var gridHeight = container.GetComponent<GridController>().GetGridHeight();
                // Gives the container's RectTransform the height reported by its GridController,
                // after UpdateGrid has laid out the rows.
                LayoutHelper.SetHeights(container.GetComponent<RectTransform>(), gridHeight);
            }
            #endregion
            
        }
        catch (Exception e)
        {
            // Errors are logged and not rethrown, so the show/hide step below still runs after a
            // failed build.
            GameUtils.LogException3(e);
        }
        
        yield return new WaitForEndOfFrame();
        
        // Deactivate all the other game objects and activate the one with the current filter
        try
        {
            
            #region DEACTIVATE AND ACTIVATE GAME OBJECTS

            // All grids are hidden first and then every grid whose filter matches is shown. If no
            // grid matches, nothing is visible.
            foreach (var item in filterGrids)
                if (item.activeSelf)
                    item.SetActive(false);

            foreach (var item in filterGrids)
                if (item.GetComponent<GridController>().filter == filter)
                    item.SetActive(true);

            #endregion
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    private IEnumerator WaitForLobbyPopupsIE()
    {
        float time2 = 0;

        // Polls every 0.25 seconds for up to 300 seconds, which is at most 1200 checks, while
        // lobby popups are open.
        while (!IsLobbyPopupClear() && (time2 < 300))
        {
            yield return new WaitForSeconds(0.25f);
            time2 += 0.25f;
        }

        // Cleared whether or not the wait timed out. The reward check runs only if the popups have
        // cleared.
        deferredLoadStarted = false;
        if (!IsLobbyPopupClear()) yield break;

        CheckDailyReturnReward();
    }

    private IEnumerator CheckBusyLobbyRewards()
    {
        float time2 = 0;

        // Waits at most 5 seconds, which is 20 polls of 0.25 seconds, for the App42 manager to
        // finish its current work.
        while (App42Manager.Instance.IsBusy() && (time2 < 5))
        {
            yield return new WaitForSeconds(0.25f);
            time2 += 0.25f;
        }

        if (App42Manager.Instance.IsBusy())
        {
            // On timeout, the spinner is hidden and the pending flag is cleared, and no request is
            // sent.
            CommonUserInterface.Instance.HideConnectingAnimation();
            dailyReturnRequestPending = false;
            yield break;
        }

        // The result arrives through the success or exception callback, not through this
        // coroutine.
        BackendOperationsManager.Instance2.RequestDailyReturnRewards(BackendDailyReturnRewardsSuccessEvent, BackendDailyReturnRewardsExceptionEvent);
    }

    private IEnumerator CheckBusyCollectDailyReward()
    {
        float time2 = 0;

        while (App42Manager.Instance.IsBusy() && (time2 < 5))
        {
            yield return new WaitForSeconds(0.25f);
            time2 += 0.25f;
        }

        if (App42Manager.Instance.IsBusy())
        {
            CommonUserInterface.Instance.HideConnectingAnimation();
            isDailyReturnLoading = false;
            // Unlike the lobby reward check, a timeout here also shows an error popup to the
            // player.
            ShowBackendErrorPopup5();

            yield break;
        }

        BackendOperationsManager.Instance2.RequestCollectDailyReturnRewards(BackendCollectDailyReturnRewardsSuccessEvent, BackendCollectDailyReturnRewardsExceptionEvent);
    }
    
    private IEnumerator PrepareDownloadAndNavigateToLoungeSceneAsync(string _spriteName, int _anthologyIndex)
    {
        float time2 = 0;
        yield return new WaitForEndOfFrame();

        // Allows the asset manager up to 20 seconds, which is 80 polls, to become idle.
        while ((AssetsManager.Instance2.IsBusy()) && (time2 < 20))
        {
            yield return new WaitForSeconds(0.25f);
            time2 += 0.25f;
        }

        // The stored coroutine reference is cleared before either outcome.
        dailyReturnCoroutine = null;

        if (AssetsManager.Instance2.IsBusy())
        {
            isCoroutineRunning = false;
            if (dailyRewardsPending)
            {
                // On timeout, a pending story is resumed instead of starting the download.
                ResumePendingStory();    
            }
            
            yield break;
        }
        
 
        lastPopupKey = _spriteName;


        // Flags the daily return as pending when no profile pack assets are loaded yet.
        if (AssetsManager.Instance2.profilePackAssets.Count == 0) isDailyReturnPending = true;
        // Queues the profile pack for the given anthology index, with -1 as the third argument.
        // DownloadQueuedAssetBundles then starts it, and the results go to the portrait CDN
        // callbacks.
        AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleProfilePack, _anthologyIndex, -1);
        AssetsManager.Instance2.DownloadQueuedAssetBundles(DailyReturnPortraitCdnSuccessEvent,
            DailyReturnPortraitCdnFailedEvent, true);
    }

    private IEnumerator InitializeLoungeAssetBundleFoldersBeforeLoadingScene()
    {
        CommonUserInterface.Instance.ShowConnectingAnimation(96);
        blockingPopupOpen = true;
        AssetsManager.Instance2.ForceStopAllOperations();
        yield return new WaitForEndOfFrame();
        // Has no time limit, so it waits, in 0.05-second steps, until the stopped operations
        // report idle.
        while (AssetsManager.Instance2.IsBusy())
        {
            yield return new WaitForSeconds(0.05f);
        }
        
        // The header value plus one is cast to AnthologyKind to pick the folder to initialise.
        AssetsManager.Instance2.InitializeAssetBundleFolder((AnthologyKind) currentAnthology.header.ResolveAssetIndexNonNegative() + 1,
            onLobbyLoungeAssetBundleFolderInitializeSuccess,
            onLobbyLoungeAssetsDownloadFailed);
    }

    #region Roll Down Slot Coroutine

    private IEnumerator rollDownSlots(GameObject focusItem, float timeOfTransition, bool updateAlpha,
        GameObject background)
    {
        var t = 0f;
        var scaleTransform = focusItem.GetComponent<RectTransform>();

        var startScale = scaleTransform.localScale;
        // Lerp clamps its fraction to the range 0 to 1, so the last frame lands exactly on the
        // target. For example, with a transition of 0.5 and 0.1 per frame, t reaches 0.6 and the
        // fraction of 1.2 is clamped to 1.
        while (t <= timeOfTransition)
        {
            t += Time.deltaTime;
            if (updateAlpha)
                background.GetComponent<CanvasGroup>().alpha = Mathf.Lerp(0f, 1f, t / timeOfTransition);
            scaleTransform.localScale = Vector3.Lerp(startScale,
                NarrowScreenScaler.CalculateNewScaleUtil(new Vector3(1f, 1f, 1f), 822, AspectRatioPreset.doNotOverride),
                t / timeOfTransition); // Smooth Step Lerp
            yield return null;
        }
        // The logo backgrounds are hidden only after the scale reaches its target.
        logoBackgroundNew.gameObject.SetActive(false);
        logoBackgroundMask.gameObject.SetActive(false);
    }

    private IEnumerator rollDownSlotsProfile(GameObject focusItem, float timeOfTransition, bool updateAlpha,
        GameObject background)
    {
        var t = 0f;
        var scaleTransform = focusItem.GetComponent<RectTransform>();

        var startScale = scaleTransform.localScale;
        while (t <= timeOfTransition)
        {
            t += Time.deltaTime;
            if (updateAlpha)
                background.GetComponent<CanvasGroup>().alpha = Mathf.Lerp(0f, 1f, t / timeOfTransition);
            scaleTransform.localScale = Vector3.Lerp(startScale,
                NarrowScreenScaler.CalculateNewScaleUtil(new Vector3(1f, 1f, 1f), 822, AspectRatioPreset.doNotOverride),
                t / timeOfTransition); // Smooth Step Lerp
            yield return null;
        }
        logoBackgroundNew.gameObject.SetActive(false);
        logoBackgroundMask.gameObject.SetActive(false);
        // Identical to rollDownSlots except for this final call, which sets the profile item's
        // close button.
        profileItem2.GetComponent<ProfileItem2>().SetCloseButtonByPageType();        
    }

    #endregion
}
