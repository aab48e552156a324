/*
 * Runs part of the lobby screen's logic: it collects daily return rewards and decides when the
 * daily reward popup should show, saves local and server progress, builds the filter bar and the
 * batched rows of cover cards and story thumbnails, and shows error, retry and restart popups. Row
 * building and thumbnail creation share the listThumbnails registry, and rows are appended in
 * batches that resume from each CardGroup's Order cursor. Backend callbacks clear
 * blockingPopupOpen or isDailyReturnLoading and hide the connecting animation before showing
 * results. The onboarding exit records progress and sets the onboarding start step before fading
 * out.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
public partial class SceneLobbyManager2 : MonoBehaviour
{
    private void ShowRestartRequiredPopup()
    {
        // Both button callbacks are RestartApplication, so every way of dismissing this popup
        // leads to a restart.
        CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("needtorestartgeneric"), LocalizationManager2.Instance.GetLocalizedText("ok"), RestartApplication, RestartApplication, UiScreenId.popupSignInSuccess, 0.2f, 28);
    }

    private void OpenRandomAnthology()
    {
        if (Account.Instance2.GetAnthologyIndices().Count > 0)
        {
            // The anthology index list is read again for the count, the pick and the log. A picked
            // index with no preview asset opens nothing, but the log line is still written.
            AssetAnthologyPreview2 tempAssetAnthologyPreview2 = AssetLookup.FindAnthologyPreview2(Account.Instance2.GetAnthologyIndices()[GameUtils.RandomIntRange(0, Account.Instance2.GetAnthologyIndices().Count)]);
            if (null != tempAssetAnthologyPreview2)
            {
                OpenFocusItem(tempAssetAnthologyPreview2);
            }
            GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2.OnRewardSubsequentEpisodeClick() getting one random out of "+ Account.Instance2.GetAnthologyIndices().Count.ToString());
        }
    }

    public static string ExchangeRarityGlyph(int rarity)
    {
        // Bounds check against the glyph table, so a negative or too-large rarity gives an empty
        // string instead of an index exception; for example, with a five-entry table, rarity 5 or
        // -1 returns empty and rarity 2 returns entry 2.
        if (rarity < 0 || rarity >= AppConfig.Asset5EmojiGroupB.Length)
        {
            return "";
        }
        return AppConfig.Asset5EmojiGroupB[rarity];
    }

    private void HandleDailyReturnRewards()
    {
        // Clears the loading state before checking the result, so the spinner and flag are reset
        // on both the error path and the success path.
        CommonUserInterface.Instance.HideConnectingAnimation();
        isDailyReturnLoading = false;
        // Any ActiveIndex other than 1 is treated as a failed collection, and no currency or popup
        // updates happen.
        if (1 != CalendarSnapshot.ActiveIndex)
        {
            ShowBackendErrorPopup5();
            return;
        }
        int rewardTypesPaidCount = 0;
        // Counts the reward types actually paid; for example, PendingIds {0, 3, 5} gives 2, and
        // all zeros gives 0, which skips the popup.
        for (int i = 0; i < CalendarSnapshot.PendingIds.Count; i++)
        {
            if(CalendarSnapshot.PendingIds[i] > 0)
            {
                rewardTypesPaidCount++;
            }
        }
        GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2: daily return rewards collected, reward types paid: " + rewardTypesPaidCount.ToString());
        HideLookPopup();
        // Currency texts, the free-diamonds badge and the gem pill are refreshed before the
        // rewards popup, so the popup opens over balances that already include the payout.
        UpdateCurrencyTexts();
        UpdateFreeDiamondsNotification();
        RefreshGemPillText();
        if(rewardTypesPaidCount > 0)
        {
           ShowDailyRewardsPopup(CalendarSnapshot.PendingIds, CalendarSnapshot.PendingSummaries);
        }
        // Runs whether or not anything was paid, so the next daily return check always follows a
        // collection.
        CheckDailyReturnReward();
    }

    private void SaveAllAndResume()
    {
        // With a preview open, the save shows a connecting animation and waits for the sync
        // callback. Without one, it fires the sync with empty callbacks and resumes the UI at
        // once.
        if (null != anthologyPreview2)
        {
            try
            {
                // Hint updating is wrapped on its own so that an exception there is logged and the
                // save below still happens.
                UpdateAnthologiesHints();
            }
            catch(Exception ex)
            {
                GameUtils.LogException3(ex);
            }
            // Local data is saved before the chapter-snapshot and avatar-collection requests are
            // queued, and those are queued before RequestSaveSync.
            Account.Instance2.SaveAll();
            CommonUserInterface.Instance.ShowConnectingAnimationWithHint(LocalizationManager2.Instance.GetLocalizedText("serversync"), 96);
            BackendOperationsManager.Instance2.QueueRequestSaveChapterSnapshots();
            BackendOperationsManager.Instance2.QueueRequestSaveAvatarCollections();
            // The same handler is passed for both outcomes, so success and failure both end in
            // onSaveSyncAnyResultDuplicate.
            BackendOperationsManager.Instance2.RequestSaveSync(onSaveSyncAnyResultDuplicate, onSaveSyncAnyResultDuplicate);
            // The save-slot change flags are cleared as soon as the sync is requested, not when it
            // completes, so a failed sync does not set them again.
            SaveSlotsItem.slotDeleted = false;
            SaveSlotsItem.slotEdited = false;
            SaveSlotsItem.slotChanged = false;
            SaveSlotsItem.slotDuplicated = false;
        }
        else
        {
            Account.Instance2.SaveAll();
            BackendOperationsManager.Instance2.QueueRequestSaveChapterSnapshots();
            BackendOperationsManager.Instance2.QueueRequestSaveAvatarCollections();
            BackendOperationsManager.Instance2.RequestSaveSync("", "");
            SaveSlotsItem.slotDeleted = false;
            SaveSlotsItem.slotEdited = false;
            SaveSlotsItem.slotChanged = false;
            SaveSlotsItem.slotDuplicated = false;
            CommonUserInterface.Instance.ResumeUX();
        }
    }

    private void EnsureFilterItem()
    {
        try
        {
            // The filter item is created only once. Later calls reuse it, so it is added to
            // filterItemObjects and the toggle group only a single time.
            if (null == filterItemInstance)
            {
                filterItemInstance = GameObject.Instantiate(filterItemPrefab, filterItemsParent);
                filterItemInstance.layer = filterItemsParent.gameObject.layer;
                filterItemObjects.Add(filterItemInstance);
                filterItemInstance.GetComponent<Toggle>().group = toogleGroupOnFilterItemsParent;
                filterItemInstance.GetComponent<FilterItem>().SetContent(StoryFilter.filterSearch, OnFilterSelected, scrollView2Controller);
                // On screens taller than 1200, the item's HDTrigger, if it has one (inactive
                // children included), is switched to HD.
                if (DisplayTuning.IsScreenTallerThan1200())
                {
                    HDTrigger hd = filterItemInstance.GetComponentInChildren<HDTrigger>(true);
                    if (null != hd)
                    {
                        hd.SetQuality("HD");
                    }
                }
            }
            // Runs on every call, keeping the filter item first and active even after other filter
            // items are added or it was hidden.
            filterItemInstance.transform.SetAsFirstSibling();
            if (false == filterItemInstance.activeSelf)
            {
                filterItemInstance.SetActive(true);
            }
            // Forces the layout to rebuild now, so the parent's size and positions are correct in
            // this frame rather than the next.
            LayoutRebuilder.ForceRebuildLayoutImmediate(filterItemsParent);
        }
        catch(Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    private int AppendGroupBatch(CardGroup rowSpec, int batchSize)
    {
        // Builds at most batchSize visible groups, reading rowSpec.Entries from rowSpec.Order
        // onward. The return value is the number of groups built, which is 0 for a null spec or
        // root, a missing cover prefab, or an exception before the first group.
        int itemsCreated = 0;
        try
        {
            if (rowSpec == null || null == rowSpec.Root)
            {
                return 0;
            }
            GameObject smallCoverCardItemPrefab = Resources.Load<GameObject>(CoverCardName);
            if (null == smallCoverCardItemPrefab)
            {
                return 0;
            }
            RectTransform rowTransform = rowSpec.Root.GetComponent<RectTransform>();
            // Starts from the row's current height, so each batch adds to the height of earlier
            // batches instead of replacing it.
            float appendedHeight = rowTransform.rect.height;
            CopySourceSlotsToDisplayed();
            int groupIndex;
            CardEntry groupPayload;
            while (itemsCreated < batchSize && rowSpec.Order < rowSpec.Entries.Count)
            {
                groupIndex = rowSpec.Order;
                groupPayload = rowSpec.Entries[groupIndex];
                // Order advances before any check, so null, coverless and rejected entries are
                // consumed and never retried in a later batch.
                rowSpec.Order++;
                if (null == groupPayload)
                {
                    continue;
                }
                string coverTitle = "";
                string coverSubtitle = "";
                if (!TryGetCoverText(groupPayload, out coverTitle, out coverSubtitle))
                {
                    GameUtils.LogDebugIfEnabled("SceneLobbyManager2.AppendGroupBatch() - " + rowSpec.Filter.ToString() + " group " + groupIndex.ToString() + " (" + groupPayload.Title + groupPayload.Label + " fid " + groupPayload.Rank.ToString() + ") has no cover name, group skipped");
                    continue;
                }
                // Each group gets its own container whose first child is the cover card, with the
                // thumbnails added after it.
                GameObject rowForContentLists = (GameObject.Instantiate(smallItemParentPrefab, rowSpec.Root.transform));
                rowForContentLists.layer = rowSpec.Root.layer;
                GridController grid = rowForContentLists.GetComponent<GridController>();
                grid.filter = rowSpec.Filter;
                GameObject smallCoverCardItem = GameObject.Instantiate(smallCoverCardItemPrefab, rowForContentLists.transform);
                smallCoverCardItem.layer = rowSpec.Root.layer;
                for (int chapterIndex = 0; chapterIndex < groupPayload.Tags.Count; chapterIndex++)
                {
                    int htcId = groupPayload.Tags[chapterIndex];
                    // Tags with no anthology asset are skipped, so they add no thumbnail and do
                    // not count toward chaptersCount.
                    if (null == AssetLookup.FindAnthology(htcId))
                    {
                        continue;
                    }
                    InstantiateThumbnailItem(htcId, rowForContentLists, rowSpec.Filter);
                    if (groupPayload.IsHidden)
                    {
                        ThumbnailItem tI = rowForContentLists.transform.GetChild(rowForContentLists.transform.childCount - 1).GetComponent<ThumbnailItem>();
                        if (null != tI)
                        {
                            // childCount - 2 excludes the cover card and makes the numbering
                            // zero-based. After the first thumbnail there are 2 children, which
                            // gives 0; after the third there are 4, which gives 2.
                            tI.SetPopularNumber(rowForContentLists.transform.childCount - 2);
                        }
                    }
                }

                // Subtracts one for the cover card; for example, a cover plus 3 thumbnails gives 4
                // children and chaptersCount 3.
                int chaptersCount = rowForContentLists.transform.childCount - 1;

                // A group is dropped when it has no thumbnails or fewer than its Level. Dropped
                // groups do not count toward batchSize, so the loop moves on to the next entry.
                if (chaptersCount < 1 || chaptersCount < groupPayload.Level)
                {
                    // Removes this container's thumbnails and any destroyed (null) entries from
                    // listThumbnails before the container is destroyed, so the list keeps no
                    // references to it.
                    for (int i = listThumbnails.Count - 1; i >= 0; i--)
                    {
                        if (null == listThumbnails[i] || listThumbnails[i].transform.IsChildOf(rowForContentLists.transform))
                        {
                            listThumbnails.RemoveAt(i);
                        }
                    }
                    rowForContentLists.SetActive(false);
                    // Detached before Destroy because Unity destroys the object at the end of the
                    // frame. Until then it would still be counted as a child and take part in the
                    // row's layout.
                    rowForContentLists.transform.SetParent(null, false);
                    GameObject.Destroy(rowForContentLists);
                }
                else
                {
                    grid.UpdateGrid();
                    float rowHeight = grid.GetGridHeight();
                    LayoutHelper.SetHeights(rowForContentLists.GetComponent<RectTransform>(), rowHeight);
                    LayoutRebuilder.ForceRebuildLayoutImmediate(rowForContentLists.GetComponent<RectTransform>());
                    // For Kind 0 groups that are visible and have a positive Width, a Width that
                    // differs from the thumbnails actually built is corrected to chaptersCount.
                    // The cover text is then regenerated so it shows the real count.
                    if (groupPayload.Kind == 0 && 0 < groupPayload.Width && chaptersCount != groupPayload.Width && groupPayload.IsVisible)
                    {
                        groupPayload.Width = chaptersCount;
                        TryGetCoverText(groupPayload, out coverTitle, out coverSubtitle);
                    }
                    // Only locked groups show a count on the cover; all others pass -1.
                    int groupCountForCover = groupPayload.IsLocked ? chaptersCount : -1;
                    CoverCardItem coverCardItem = smallCoverCardItem.GetComponent<CoverCardItem>();
                    coverCardItem.SetCover(groupIndex, coverTitle, coverSubtitle, groupCountForCover, GetFilterSpriteAllowDefault(groupPayload.FilterMode), AssetLookup.GetLobbySprite(groupPayload.Description));
                    rowSpec.Covers.Add(coverCardItem);
                    appendedHeight += rowHeight;
                    itemsCreated++;
                }
            }
            // Applied after the loop, even when no group was built, so the row's height always
            // matches the containers it holds.
            LayoutHelper.SetHeights(rowTransform, appendedHeight);
            if (itemsCreated > 0)
            {
                GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2.AppendGroupBatch() - " + rowSpec.Filter.ToString() + ": " + itemsCreated.ToString() + " group(s) built, " + rowSpec.Order.ToString() + " of " + rowSpec.Entries.Count.ToString() + " spec(s) consumed, height " + appendedHeight.ToString());
            }
        }
        catch(Exception ex)
        {
            GameUtils.LogException3(ex);
        }
        // When an exception occurs, the number of groups built before it is still returned.
        return itemsCreated;
    }

    private void CreateThumbnail(int htcId, GameObject container, StoryFilter filter)
    {
        AssetAnthologyPreview2 tempAssetAnthologyPreview2 = AssetLookup.FindAnthologyPreview2(htcId);
        if (null != tempAssetAnthologyPreview2)
        {
            // 0 is the default StoryFilter value. Each branch creates a thumbnail under the
            // container, registers it in listThumbnails and fills it with a different content
            // call, and all three end with ApplyThumbnailChips.
            if (0 == filter)
            {
                GameObject thumbItem = GameObject.Instantiate<GameObject>((smallItemPrefab), container.GetComponent<RectTransform>());
                listThumbnails.Add(thumbItem);
                thumbItem.GetComponent<ThumbnailItem>().SetContent(tempAssetAnthologyPreview2, delegate { OpenFocusItem(tempAssetAnthologyPreview2); },
                    anthologyIcons[tempAssetAnthologyPreview2.index], defaultTagSprite, inDevelopmentTagSprite, completedTagSprite, onHiatusTagSprite, null, FindFilterForAnthology(tempAssetAnthologyPreview2.index));
                ApplyThumbnailChips(thumbItem.GetComponent<ThumbnailItem>(), htcId, filter);
            }
            else if (filter == StoryFilter.filterMostPopular)
            {
                GameObject thumbItem = GameObject.Instantiate<GameObject>((smallItemPrefab), container.GetComponent<RectTransform>());
                listThumbnails.Add(thumbItem);
                thumbItem.GetComponent<ThumbnailItem>().SetContent(tempAssetAnthologyPreview2, delegate { OpenFocusItem(tempAssetAnthologyPreview2); },
                    anthologyStates[tempAssetAnthologyPreview2.index], defaultTagSprite, inDevelopmentTagSprite, completedTagSprite, onHiatusTagSprite, EntryLoader.FindEntryOrDefaultZeroFiltered(tempAssetAnthologyPreview2.index), FindFilterForAnthology(tempAssetAnthologyPreview2.index));
                int siblinIndex = thumbItem.transform.GetSiblingIndex();
                if (container.transform.childCount > 0 && null != container.transform.GetChild(0).GetComponent<CoverCardItem>())
                {
                    siblinIndex -= 1;
                }
                // Most-popular thumbnails are numbered by their sibling position inside the
                // container.
                thumbItem.GetComponent<ThumbnailItem>().SetPopularNumber(siblinIndex);
                ApplyThumbnailChips(thumbItem.GetComponent<ThumbnailItem>(), htcId, filter);
            }
            else
            {
                GameObject thumbItem = GameObject.Instantiate<GameObject>((smallItemPrefab), container.GetComponent<RectTransform>());
                listThumbnails.Add(thumbItem);
                thumbItem.GetComponent<ThumbnailItem>().SetContent(tempAssetAnthologyPreview2, delegate { OpenFocusItem(tempAssetAnthologyPreview2); },
                    (filter == StoryFilter.filterSearch) ? GetDisplayHintStatus(tempAssetAnthologyPreview2.index) : anthologyStates[tempAssetAnthologyPreview2.index],
                    defaultTagSprite, inDevelopmentTagSprite, completedTagSprite, onHiatusTagSprite, null, FindFilterForAnthology(tempAssetAnthologyPreview2.index));
                ApplyThumbnailChips(thumbItem.GetComponent<ThumbnailItem>(), htcId, filter);
            }
        }
        else
        {
            // When no preview asset exists for the id, nothing is instantiated and the container
            // is left unchanged.
            GameUtils.LogDebugMessageIfEnabled("noiseanalog_2" + htcId.ToString());
        }
    }

    private void TryFinishPendingLoad()
    {
        if (false == premiumHistoryPending)
        {
            return;
        }
        // While overflow ids remain, the history request is scheduled again after 0.25 s. Invoke
        // finds the method by its name string, so renaming RequestPremiumChoicesHistory would
        // quietly stop the retry.
        if (overflowIds.Count > 0)
        {
            Invoke("RequestPremiumChoicesHistory", 0.25f);
        }
        else
        {
            // The pending flag is cleared before the coroutine starts, so a later call returns
            // early and cannot start the lounge load a second time.
            premiumHistoryPending = false;
            StartCoroutine(LoadLoungeRoutine());
        }

    }

    private void ShowBackendErrorPopup7()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();
        // The retry button runs OnWheelOfFortuneClick again.
        CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("app42error"), LocalizationManager2.Instance.GetLocalizedText("retry"), OnWheelOfFortuneClick, UiScreenId.popupBackendError, 0f, 28);
        blockingPopupOpen = false;
    }

    private bool IsFilterItemSelected()
   {
        if (null == filterItemInstance)
        {
            return false;
        }
        FilterItem tempFilteritem = filterItemInstance.GetComponent<FilterItem>();
        // True only when the item exists, is active, and has a FilterItem whose toggle is on.
        return (filterItemInstance.activeSelf && (null != tempFilteritem) && (null != tempFilteritem.toggle) && tempFilteritem.toggle.isOn);
    }

    public static bool IsUnsupportedFilter(StoryFilter filter)
    {
        return false;
    }



    private bool ShouldShowDailyReward(CalendarSnapshot gameProgressData)
    {
        if (null == gameProgressData)
        {
            return false;
        }
        // A positive quota shows the reward at once, ignoring all later checks.
        if (gameProgressData.AnyQuotaPositive())
        {
            return true;
        }
        // Otherwise every remaining condition must pass: a negative DisplayStyle, no positive
        // ColumnCount, story flag 5 set, and a day key that differs from the stored one.
        if (gameProgressData.DisplayStyle >= 0)
        {
            return false;
        }
        if (gameProgressData.ColumnCount > 0)
        {
            return false;
        }
        if(false == Account.Instance2.IsStoryFlagSet(5))
        {
            return false;
        }
        int currentUtcDayValue = gameProgressData.PackDateKey();
        // A missing pref reads as 0. This method only reads the key, so recording the shown day is
        // left to its callers.
        int lastShownDayOfWeek = PlayerPrefs.GetInt(ShownDayPrefKey, 0);
        if (lastShownDayOfWeek == currentUtcDayValue)
        {
            return false;
        }
        return true;
    }



    private void ShowBackendErrorWithCode()
    {
        blockingPopupOpen = false;
        CommonUserInterface.Instance.HideConnectingAnimation();
        // The device id is added in parentheses to the error text. Retry calls HandlePlayClick
        // again, and the second button quits and restarts the app.
        CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("app42error")+" ("+ Account.Instance2.DeviceId+")", LocalizationManager2.Instance.GetLocalizedText("retry"), HandlePlayClick, QuitAndRestartApp, UiScreenId.popupBackendErrorStartPlayChapter, 0f, 28);
    }

    public void OnSetupRecommendedFinalize()
    {
        Account.Instance2.AddProgress(10);
        Account.Instance2.AddProgress(11);
        Account.Instance2.AddProgress(12);
        Account.Instance2.AddProgress(13);
        Account.Instance2.AddProgress(14);
        // The static start step is set before the fade, so it is already in place when
        // ReturnToOnboarding runs as the fade's callback.
        SceneOnboardingManager.startAtStep = 3;
        CommonUserInterface.Instance.GetFader().FadeIn(ReturnToOnboarding);
    }

    public void OnSearchQueryStarted()
    {
    }
}
