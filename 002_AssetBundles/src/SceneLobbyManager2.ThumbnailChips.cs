/*
 * Drives the lobby screen: entering it, laying out the shop, sale and pass buttons, building story
 * thumbnails with their chips and filter labels, announcing offerwall rewards, and retrying failed
 * asset downloads. TransitionToLobby is the entry point; it refreshes currency text, starts
 * purchases, lays out the extra buttons, starts the intro animations, and finally launches the
 * offerwall refresh coroutine. When a thumbnail is built, InstantiateThumbnailItem picks its click
 * handler and state by filter, then hands it to ApplyThumbnailChips, which caches the chosen chip
 * label back on the shared lobby entry. GetFilterEntries builds label candidates per anthology and
 * keeps them in genreCache. Several methods keep state in fields across calls: blockingPopupOpen,
 * offerwallAnnounceAmounts, pendingSetupStep, cachedSelectionIndex and pendingProfileFetches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class SceneLobbyManager2 : MonoBehaviour
{
    /// <summary>
    /// Reports whether a language is blocked for a chapter. After the range check, a matching
    /// revision that lists the language returns false and one that does not returns true; true also
    /// comes from an out-of-range chapter or an exception.
    /// </summary>
    bool IsLanguageBlockedInChapter(AssetStoryHeader assetStoryHeader, int chapterIndex, int tempSceneIndex, LanguageCode sceneType)
    {
        try
        {
            // An index equal to Count is already out of range. For example, with 3 packs,
            // chapterIndex 3 returns true before any list is indexed.
            if (chapterIndex >= assetStoryHeader.chapterAssetPacks.Count)
            {
                return true;
            }

            // Walks the revisions from last to first, so the latest revision that matches is the
            // one inspected.
            for (int j = assetStoryHeader.chapterAssetPacks[chapterIndex].inkRevisions.Count - 1; j >= 0; j--)
            {
                // When tempSceneIndex is 1 or less this condition holds on the first pass, so only
                // the last revision is checked.
                if (assetStoryHeader.chapterAssetPacks[chapterIndex].inkRevisions[j].revision == tempSceneIndex ||
                    1 >= tempSceneIndex)
                {
                    // The scan starts at k = 0, so every element of supportedLanguages is
                    // compared with sceneType.
                    for (int k = 0; k < assetStoryHeader.chapterAssetPacks[chapterIndex].inkRevisions[j].supportedLanguages.Count; ++k)
                    {
                        if (sceneType == assetStoryHeader.chapterAssetPacks[chapterIndex].inkRevisions[j].supportedLanguages[k])
                        {
                            return false;
                        }
                    }
                    // Only the first matching revision is examined; older revisions with the same
                    // number are not reached.
                    return true;
                }
            }
            return false;
        }
        catch (Exception e)
        {
            // Any failure while reading the header is logged and treated as blocked.
            GameUtils.LogExceptionWithPrefix(e);
            return true;
        }
   }

    /// <summary>
    /// Returns the flag that SetBlockDownloadMissingLowPreview2Assets writes.
    /// </summary>
    public bool GetBlockDownloadMissingAssets()
    {
        return blockingPopupOpen;
    }

    /// <summary>
    /// Moves the chosen filter item to the front, then steps the glow rightward until it sits over
    /// that item. When it arrives, it triggers the item's click and OnFilterLayoutComplete.
    /// </summary>
    IEnumerator CenterFilterItemRoutine(Transform centerFilterItem)
    {
        float distance;
        double displacementDistance = 0;
        centerFilterItem.SetAsFirstSibling();
        // The run length is the sum of all child widths. Example: three children 100 wide with
        // spacing 10 give 300, then minus (glow 40 / 2 + 20 / 2) = 270.
        for (int i = 0; i < filterItems.transform.childCount; ++i)
        {
            displacementDistance += filterItems.transform.GetChild(i).GetComponent<RectTransform>().rect.width;
        }
        // Spacing appears only between neighbours, hence childCount - 1 gaps.
        double spacingDistance = filterItems.GetComponent<HorizontalLayoutGroup>().spacing * (filterItems.transform.childCount - 1);
        displacementDistance -= ((double)filterItemGlow.rect.width / 2.0 + spacingDistance / 2.0);
        // Bounded to 200 steps. Each step either waits 0.1 s or wraps instantly, so the routine
        // ends within about 20 seconds even if the item is never reached.
        for (int i = 0; i < 200; ++i)
        {
            distance = Vector3.Distance(filterItemGlow.transform.position, centerFilterItem.position);
            // 18 units is the capture radius. Inside it the glow stops advancing and the click is
            // fired with its argument set to true.
            if (distance < 18)
            {
                // next filter item selected
                centerFilterItem.GetComponent<FilterItem>().SetActiveFilter(true);
                OnFilterLayoutComplete();
                distance = 0;
                break;
            }
            else
            {
                // The speed is 0.1 * 2000 = 200 units per second, scaled by the current frame's
                // deltaTime rather than the 0.1 s wait. At deltaTime 0.016 that is 3.2 units per
                // step.
                filterItemGlow.transform.position += new Vector3((float)0.1 * 2000 * Time.deltaTime, (float)0, (float)0);
            }

            // Past the end, the glow jumps back to x = 0 while keeping y and z. That iteration
            // skips the wait, so the next step follows at once.
            if (filterItemGlow.position.x > displacementDistance - 1)
            {
                // Return to start position
                filterItemGlow.position = new Vector3((float)0, (float)filterItemGlow.position.y, (float)filterItemGlow.position.z);
            }
            else
            {
                yield return new WaitForSeconds((float)0.1);
            }
        }
        FilterAddGlow = null;
    }

    /// <summary>
    /// Call order matters: flags and counters are reset before RestartRefreshRoutine and
    /// OfferwallRefreshRoutine start, so those routines see an active lobby.
    /// </summary>
    public void TransitionToLobby()
    {
        UpdateFreeDiamondsText2();
        RefreshGemPillText();

        // Lobby music starts only when the account multiplier is exactly 1.
        if (1 == Account.Instance2.Multiplier)
        {
            AudioManager.SharedInstance.PlayMusic("lobby", true, -1f, false);
        }
        spinsTimer.Activate(spinsFireTime);
        PurchaseManagerBridge.Instance.GetPurchaseManager().Initialize();
        OnSocialModeChanged();
        FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.cdnDepot.ToString(), AssetsManager.cdnDepotForAnalytics, "", false, false);
        // Resets the shared asset-bundle retry count so downloads started from the lobby begin
        // with a fresh count.
        AssetBundles.AsyncLoadEnumerator.RetryCount = 0;

        quitButtonHidden.SetActive(false);
        quitButtonAvailable.SetActive(true);
        passesButton.gameObject.SetActive(true);

        UpdatePassesExpiredBadge();

        // The skin shop appears only when lobby data is ready, the GameBalance check passes and
        // array data exists. The footer button mirrors whatever state results.
        if (null != skinShopButton)
        {
            skinShopButton.SetActive(IsLobbyDataReady2() && GameBalance.Instance.IsLngfeEnabled() && JsonArrayHolder.Instance.HasArrayData());
            if (null != footerSkinShopButton)
            {
                footerSkinShopButton.SetActive(skinShopButton.activeSelf);
            }
        }

        RefreshSkinShopNewSkinsBadge();

        // The button shows the parsed SKU code plus one; a parsed 4 displays "5". The text is
        // written both through the property and through SetText.
        OfferRecord liveOfferVolSale = EntryRegistry2.FindEntryOverThreshold(LiveOfferKind.liveOfferCardsVolSale);
        if (null != liveOfferVolSale)
        {
            cardsVolSaleButton.gameObject.SetActive(true);
            int offerVolume = 1 + liveOfferVolSale.ParseIapSkuCode2();
            cardsVolSaleButtonText.text = offerVolume.ToString();
            cardsVolSaleButtonText.SetText(offerVolume.ToString());
        }
        else
        {
            cardsVolSaleButton.gameObject.SetActive(false);
        }

        UpdateFooterSaleText();

        // Counts the visible extra buttons to size the extras panel.
        int extraButtonCount = 0;
        if (cardsVolSaleButton.gameObject.activeSelf)
        {
            ++extraButtonCount;
        }
        if (passesButton.gameObject.activeSelf)
        {
            ++extraButtonCount;
        }
        if (null != skinShopButton && skinShopButton.activeSelf)
        {
            ++extraButtonCount;
        }
        // Outside test builds the count is forced to 0, so the extras panel is always hidden
        // there, whatever buttons are active.
        if (!isTestBuild)
        {
            extraButtonCount = 0;
        }
        if (extraButtonCount > 0)
        {
            // Button translations are disabled before layout. The panel then slides to x = 4 over
            // 1 second after a 2 second delay, keeping its current y.
            RectTransform r = extrasParent.GetComponent<RectTransform>();
            DisableButtonTranslations();
            LayoutShopButtons(r, extraButtonCount);
            extrasParent.SetActive(true);
            r.DOAnchorPos(new Vector2(4, r.anchoredPosition.y), 1, false).SetDelay(2);
        }
        else
        {
            extrasParent.SetActive(false);
        }

        ApplicationFocusManager.Activate();

        ResetLoadCounters();

		// Both flags are set here, before the refresh and offerwall coroutines below are started.
		offerwallEnabled = true;
        lobbyIsActive = true;

        PublicProfileThemeQuota.GiveBackUnsettledChanges();
        RestartRefreshRoutine();
        disclaimerImpers.DOFade(0, 1);

        LoadingEnvironmentManager.WipeOutAndDestroy(0.75f, 0.8f);
			
		// The mask and the new background get opposite full-width offsets, so they slide in from
		// opposite sides. A 720-wide screen gives -720 and +720.
		float screenWidth = logoBackgroundNew.rect.width;
		logoBackgroundMask.GetComponent<AnimationTranslation>().translationAmountX = -screenWidth;
		logoBackgroundNew.GetComponent<AnimationTranslation>().translationAmountX = screenWidth;
		// Heart particles play only while scriptHitCounter is still zero; theme particles are
		// stopped in every case.
		if(StorySplashManager.scriptHitCounter == 0)
			heartsParticles.Play();
		for(int i = 0; i < themesParticles.Count; i++)
			if(null != themesParticles[i])
				themesParticles[i].Stop();
		
		animationTimer = 0.5f;
		// Null slots in lobbyParticles are skipped; every other entry is activated before Play.
		for(int i = 0; i < lobbyParticles.Count; i++)
			if(null != lobbyParticles[i])
			{
				lobbyParticles[i].gameObject.SetActive(true);
				lobbyParticles[i].Play();
			}

		logoBackgroundMask.GetComponent<AnimationTranslation>().enabled = true;
		logoBackgroundMask.GetComponent<AnimationCanvasGroupAlpha>().enabled = true;
		logoBackgroundNew.GetComponent<AnimationTranslation>().enabled = true;

        StartCoroutine(OfferwallRefreshRoutine());
        // The logo objects are hidden while the loading environment still exists, even though
        // their animations were enabled above.
        if (LoadingEnvironmentManager.IsAlive())
        {
            logoBackgroundMask.gameObject.SetActive(false);
            logoBackgroundNew.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns true when play-forward is configured but unavailable in the current language, when no
    /// plan entry has a usable title, or when an exception occurs. Every other path returns false.
    /// </summary>
    private bool HasUnresolvedLobbyText()
    {
        try
        {
            // Missing manager or lobby data counts as nothing to resolve.
            if (null == AssetsManager.Instance2 || null == AssetsManager.Instance2.lobbyDataAsset)
            {
                return false;
            }

            if (!AssetsManager.Instance2.lobbyDataAsset.IfPlayForwardConfigured())
            {
                return false;
            }

            if (!AssetsManager.Instance2.lobbyDataAsset.IfPlayForwardAvailableInCurrentLanguage(LanguageManager.GetInstanceThree().GetCurrentLanguageOne()))
            {
                return true;
            }

            // An empty or null plan ends the check early with false.
            List<LobbyEntry> playForwardPreview2_assets = BuildExplorePlan();
            if (null == playForwardPreview2_assets || 0 == playForwardPreview2_assets.Count)
            {
                return false;
            }
            ExploreConceptCatalog playForwardAsset = AssetsManager.Instance2.lobbyDataAsset.GetPlayForwardProperties();
            LanguageCode languageCode = LanguageManager.GetInstanceTwo().GetCurrentLanguageTwo();
            // Starts at index 0, so every entry of the plan is read. A title counts only when it
            // has more than one character.
            for (int i = 0; i < playForwardPreview2_assets.Count; ++i)
            {
                string workTitle = playForwardAsset.ReadExplorePartZero(playForwardPreview2_assets[i].Label, languageCode);
                if (null != workTitle && 1 < workTitle.Length)
                {
                    return false;
                }
            }
            // Reached when no entry had a usable title; the result is true.
            GameUtils.LogDebugIfEnabled("mfs");
            return true;
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
            return true;
        }
    }

    /// <summary>
    /// Splits an entry's Id, name and tags into two lists. Strings that IsFlagEnabled accepts go to
    /// cardChips; the rest go to ChapterTitleContent.
    /// </summary>
    private void FillLobbyEntryLists(int anthologyIndex, List<string> cardChips, List<string> ChapterTitleContent)
    {
        // Both lists are cleared first, so an early return leaves them empty, and an exception
        // leaves whatever was added before it.
        cardChips.Clear();
        ChapterTitleContent.Clear();
        try
        {
            LobbyRequestInfo cardForHeader = GetLocalizedEntry(anthologyIndex);
            if (null == cardForHeader || null == cardForHeader.Id)
            {
                return;
            }
            
            AddUniqueLimitedString(IsFlagEnabled(anthologyIndex, cardForHeader.Id) ? cardChips : ChapterTitleContent, cardForHeader.Id);

            // Name is preferred; Description is used only when Name is null. If both are null,
            // that step is skipped.
            string cardForWork = null != cardForHeader.Name ? cardForHeader.Name : cardForHeader.Description;
            if (null != cardForWork)
            {
                AddUniqueLimitedString(IsFlagEnabled(anthologyIndex, cardForWork) ? cardChips : ChapterTitleContent, cardForWork);
            }

            // Tags follow Id and name, so AddUniqueLimitedString sees them last. Any limit it
            // enforces drops tags before the Id.
            for (int i = 0; i < cardForHeader.Tags.Count; ++i)
            {
                AddUniqueLimitedString(IsFlagEnabled(anthologyIndex, cardForHeader.Tags[i]) ? cardChips : ChapterTitleContent, cardForHeader.Tags[i]);
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    private void DisableLobbyInteraction()
    {
        // Consent is saved as false before any pending reload is processed.
        AdsConsentManager.SaveConsentChoice(false);
        ProcessPendingReload();
    }

    /// <summary>
    /// Updates the social badge from the dispatcher value. Zero and positive values replace
    /// pendingProfileFetches; negative values only toggle the badge.
    /// </summary>
    private void RefreshSocialEventCounter()
    {
        try
        {
            int counter = EventDispatcher.Instance.GetIntDataC();
            if (counter >= 0)
            {
                pendingProfileFetches = counter;
            }
            else if (-1 == counter)
            {
                socialEventCounterObject.gameObject.SetActive(false);
            }
            else if (-2 == counter)
            {
                socialEventCounterObject.gameObject.SetActive(true);
            }
            else
            {
                socialEventCounterObject.gameObject.SetActive(false);
            }

            // The final visibility depends only on pendingProfileFetches, overriding the -1 / -2
            // toggles above. For example, a value of -2 with a stored count of 0 ends hidden.
            if (0 == pendingProfileFetches)
            {
                socialEventCounterObject.gameObject.SetActive(false);
            }
            else
            {
                socialEventCounterObject.gameObject.SetActive(true);
                socialEventCounterObjectText.text = pendingProfileFetches.ToString();
                socialEventCounterObjectText.SetText(pendingProfileFetches.ToString());
            }
        }
        catch (Exception e)
        {
            // On failure the counter is reset and the badge hidden, so a stale number is never
            // left showing.
            pendingProfileFetches = 0;
            socialEventCounterObject.gameObject.SetActive(false);
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// cachedSelectionIndex below 0 means "not computed yet"; afterwards it holds 1 or 0. An
    /// exception returns false without caching, so the next call tries again.
    /// </summary>
    private bool GetCachedAvailability()
    {
        try
        {
            if (cachedSelectionIndex >= 0)
            {
                return 1 == cachedSelectionIndex;
            }
            bool available = IsStarterTabAvailable();
            cachedSelectionIndex = available ? 1 : 0;
            return available;
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
            return false;
        }
    }

    /// <summary>
    /// The explore filter ranks 5; every other filter ranks 0.
    /// </summary>
    private int GetFilterPriority(StoryFilter filter)
    {
        if (StoryFilter.filterExplore == filter)
        {
            return 5;
        }
        return 0;
    }

    /// <summary>
    /// Builds the filter label candidates for one anthology. Lists already in genreCache are
    /// returned directly, so the caller shares one list instance.
    /// </summary>
    private List<FilterCandidate> GetFilterEntries(int anthologyIndex)
    {
        List<FilterCandidate> entries = null;
        if (genreCache.TryGetValue(anthologyIndex, out entries))
        {
            return entries;
        }
        entries = new List<FilterCandidate>();
        try
        {
            // With no search source, or when the GameBalance flag is set, the list stays empty.
            if (StoriesSearchBalance.HasSource() && !GameBalance.GetInstance().IsRewardFirstEpisodeFolded())
            {
                if (!StoriesSearchBalance.IsBuilt())
                {
                    StoriesSearchBalance.EnsureBuilt();
                }
                // cultureInfo is filled lazily once and then reused.
                if (null == cultureInfo)
                {
                    cultureInfo = GetCurrentCultureInfo();
                }
                int languageIndex = SearchTextNormalizer.GetLanguageIndex(LanguageManager.GetInstanceFive().GetCurrentLanguageFour());
                AnthologyScore score = RecordRegistry.RequireAvatarCollectionById(anthologyIndex);
                // When no score record exists, the three keys fall back to fixed strings instead
                // of score-derived keys.
                string primaryKey = null == score ? "" : GetFilterKeyName(score.PrimaryFilter);
                string secondaryKey = null == score ? "actshlv2" : GetFilterKey(score.SecondaryFilter);
                string tertiaryKey = null == score ? "PurchaseManagerSteam.SetState(): Changing manager state to:" : GetFilterKey(score.TertiaryFilter);
                // filterIds is a shared field that GetRowsByAind fills with the row indices for
                // this anthology.
                StoriesSearchBalance.GetRowsByAind(anthologyIndex, filterIds);
                for (int k = 0; k < filterIds.Count; k++)
                {
                    int row = filterIds[k];
                    int category = StoriesSearchBalance.GetRowCategory(row);
                    // Only rows of category 0 or 1 pass this gate.
                    if (0 != category && 1 != category)
                    {
                        continue;
                    }
                    // Derived rows, rows with non-positive weight, author matches and
                    // censor-exempt rows are excluded.
                    if (StoriesSearchBalance.IsDerivedRow(row) || StoriesSearchBalance.GetRowWeight(row) <= 0 || StoriesSearchBalance.IsAuthorMatch(row) || StoriesSearchBalance.IsCensorExempt(row))
                    {
                        continue;
                    }
                    string conceptRef = StoriesSearchBalance.GetRowConceptRef(row);
                    // A null concept reference gets a default value and continues, while an empty
                    // one drops the row.
                    if (null == conceptRef)
                    {
                        conceptRef = "newFilter";
                    }
                    if ("" == conceptRef)
                    {
                        continue;
                    }

                    FilterCandidate candidate = new FilterCandidate();
                    if (2 == category)
                    {
                        string key = conceptRef.StartsWith("yes") ? conceptRef.Substring("OnApplicationFocusBasicSyncSuccess".Length) : conceptRef;
                        candidate.IsVisible = false;
                        candidate.IsNew = false;
                        if (key == primaryKey)
                        {
                            candidate.Progress = 1102f;
                        }
                        else if (key == secondaryKey)
                        {
                            candidate.Progress = 1453f;
                        }
                        else if (key == tertiaryKey)
                        {
                            candidate.Progress = 810f;
                        }
                        else
                        {
                            candidate.Progress = 237f;
                        }
                    }
                    else
                    {
                        // Progress is the row weight shifted by a constant chosen by concept kind.
                        // A weight of 50 with an unlisted kind gives 50 - 670 = -620, locked.
                        float weight = StoriesSearchBalance.GetRowWeight(row);
                        string conceptKind = StoriesSearchBalance.GetRowConceptKind(row);
                        if ("selectedLanguage" == conceptKind || ">" == conceptKind)
                        {
                            continue;
                        }
                        if ("Asset bundle assets destroyed:" == conceptKind)
                        {
                            candidate.IsVisible = true;
                            candidate.Progress = weight + 1388f;
                        }
                        else if ("SceneLobbyManager2.OnLiveProfileThumbnailsCdnSuccess(): resident=" == conceptKind)
                        {
                            candidate.IsVisible = true;
                            candidate.IsLocked = false;
                            candidate.Progress = weight;
                        }
                        else if ("$" == conceptKind || "Environment layer has been destroyed according to lounge data:" == conceptKind)
                        {
                            candidate.IsLocked = true;
                            candidate.Progress = weight + 1949f;
                        }
                        else if ("avatarstitle" == conceptKind)
                        {
                            candidate.IsLocked = true;
                            candidate.Progress = weight - 1086f;
                        }
                        else
                        {
                            candidate.IsLocked = true;
                            candidate.Progress = weight - 670f;
                        }
                    }

                    // Labels that are missing, empty or longer than 46 characters are skipped. The
                    // rest are capitalized.
                    string text = StoriesSearchBalance.GetDisplayText(row, languageIndex);
                    if (null == text || 0 == text.Length || text.Length > 46)
                    {
                        continue;
                    }
                    candidate.Label = CapitalizeFirstLetter(text);
                    bool isUnique = true;
                    // Duplicates are found by case-insensitive label comparison, and the first
                    // candidate kept wins. "Romance" and "romance" yield one entry.
                    for (int j = 0; j < entries.Count; j++)
                    {
                        if (string.Equals(entries[j].Label, candidate.Label, StringComparison.OrdinalIgnoreCase))
                        {
                            isUnique = false;
                            break;
                        }
                    }
                    if (isUnique)
                    {
                        entries.Add(candidate);
                    }
                }
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
        // The result, even an empty list, is cached only under this condition; otherwise the next
        // call builds it again.
        if (StoriesSearchBalance.HasSource() || GameBalance.Instance.IsRewardFirstEpisodeFolded())
        {
            genreCache[anthologyIndex] = entries;
        }
        return entries;
    }

    private void DisableCanvases()
    {
        for (int i = 0; i < canvases.Count; ++i)
        {
            canvases[i].enabled = false;
        }
    }

    /// <summary>
    /// Rebuilds the search results group while keeping its prior visibility. The visibility is read
    /// before RemoveGridsByFilter destroys the grids.
    /// </summary>
    private void UpdateSearchFilterVisibility()
    {
        try
        {
            bool SearchResultsVisible = false;
            for (int i = 0; i < filterGrids.Count; ++i)
            {
                if (null != filterGrids[i] && StoryFilter.filterSearch == filterGrids[i].GetComponent<GridController>().filter && filterGrids[i].activeSelf)
                {
                    SearchResultsVisible = true;
                }
            }

            RemoveGridsByFilter(StoryFilter.filterSearch);

            // With no search results the grids stay removed and nothing is rebuilt.
            if (0 == searchResultIndices.Count)
            {
                return;
            }


            GameObject titleToOverride = BuildGroupedParent(StoryFilter.filterSearch);
            if (null == titleToOverride)
            {
                return;
            }
            // The rebuilt group is shown only if a search grid was active before the rebuild.
            titleToOverride.SetActive(SearchResultsVisible);
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// Runs only while the profile window is active. It resets the filter and tip flags, then
    /// starts the lobby load routine.
    /// </summary>
    private void StartProfileWindowRoutine()
    {
        if (!ProfileItem2.profileWindowActive)
        {
            return;
        }

        isFilterActive = false;
        tipPopupFinished = false;

        // panelCoroutine guards against starting a second load routine while one is held.
        if (null == panelCoroutine)
        {
            panelCoroutine = StartCoroutine(RunLobbyLoadRoutine());
        }
    }

    private void StopPendingRoutine()
    {
        // Clearing the reference after stopping lets later null checks treat the scroll routine as
        // not running.
        if (null != scrollCoroutine)
        {
            StopCoroutine(scrollCoroutine);
            scrollCoroutine = null;
        }
    }

    /// <summary>
    /// Appends a non-breaking bonus such as "+3" plus the tier stars. "Gems", tier 2, limit 3 gives
    /// "Gems &lt;nobr&gt;+3…&lt;/nobr&gt;", where TextMeshPro's nobr keeps the bonus on one line.
    /// </summary>
    private static string AppendBonusText(string myTextEntry, int PreviewAssetIndex, int promoLimit)
    {
        // A limit of zero or less returns the text unchanged. Empty text gets no leading space.
        if (promoLimit <= 0)
        {
            return myTextEntry;
        }
        if (myTextEntry.Length > 0)
        {
            myTextEntry += " ";
        }
        return myTextEntry + "<nobr>+" + promoLimit.ToString() + BuildTierStarsText(PreviewAssetIndex) + "</nobr>";
    }

    private void DisableCameras()
    {
        for (int i = 0; i < cameras.Count; ++i)
        {
            cameras[i].enabled = false;
        }
    }

    /// <summary>
    /// Creates one small thumbnail under parent. The filter decides its click handler, state source
    /// and extra data, and every item is tracked in listThumbnails.
    /// </summary>
    private void InstantiateThumbnailItem(int anthologyIndex, GameObject parent, StoryFilter filter)
    {
        AssetAnthologyPreview2 tempAssetAnthologyPreview2 = AssetLookup.FindAnthologyPreview2(anthologyIndex);
        if (null != tempAssetAnthologyPreview2)
        {
            // The default filter opens the favorites view and takes its state from anthologyIcons.
            if (default(StoryFilter) == filter)
            {
                GameObject item = Instantiate(smallItemPrefab, parent.GetComponent<RectTransform>());
                listThumbnails.Add(item);
                item.GetComponent<ThumbnailItem>().SetContent(tempAssetAnthologyPreview2, () =>
                {
                    OnLargeItemClickFavorites(tempAssetAnthologyPreview2.index);
                }, anthologyIcons[tempAssetAnthologyPreview2.index], defaultTagSprite, inDevelopmentTagSprite, completedTagSprite, onHiatusTagSprite, null, FindFilterForAnthology(tempAssetAnthologyPreview2.index));
                ApplyThumbnailChips(item.GetComponent<ThumbnailItem>(), anthologyIndex, filter);
            }
            else if (filter == StoryFilter.filterMostPopular)
            {
                GameObject item = Instantiate(smallItemPrefab, parent.GetComponent<RectTransform>());
                listThumbnails.Add(item);
                item.GetComponent<ThumbnailItem>().SetContent(tempAssetAnthologyPreview2, () =>
                {
                    OnLargeItemClickMostPopular();
                }, anthologyStates[tempAssetAnthologyPreview2.index], defaultTagSprite, inDevelopmentTagSprite, completedTagSprite, onHiatusTagSprite, EntryLoader.FindEntryOrDefaultZeroFiltered(tempAssetAnthologyPreview2.index), FindFilterForAnthology(tempAssetAnthologyPreview2.index));
                // The popular rank is the sibling index, minus one when child 0 is a cover card.
                // An item at sibling 3 behind a cover card is numbered 2.
                int index = item.transform.GetSiblingIndex();
                if (0 < parent.transform.childCount && null != parent.transform.GetChild(0).GetComponent<CoverCardItem>())
                {
                    --index;
                }
                item.GetComponent<ThumbnailItem>().SetPopularNumber(index);
                ApplyThumbnailChips(item.GetComponent<ThumbnailItem>(), anthologyIndex, filter);
            }
            else
            {
                GameObject item = Instantiate(smallItemPrefab, parent.GetComponent<RectTransform>());
                listThumbnails.Add(item);
                item.GetComponent<ThumbnailItem>().SetContent(tempAssetAnthologyPreview2, () =>
                {
                    OnSearchResultClickHandler(tempAssetAnthologyPreview2.index);
                }, StoryFilter.filterSearch == filter ? GetDisplayHintStatus(tempAssetAnthologyPreview2.index) : anthologyStates[tempAssetAnthologyPreview2.index], defaultTagSprite, inDevelopmentTagSprite, completedTagSprite, onHiatusTagSprite, null, FindFilterForAnthology(tempAssetAnthologyPreview2.index));
                ApplyThumbnailChips(item.GetComponent<ThumbnailItem>(), anthologyIndex, filter);
            }
        }
        else
        {
            // An unknown anthology index creates nothing and is only logged.
            GameUtils.LogDebugIfOn("SceneLobbyManager.InstantiateLargeItems() - could not find AssetAnthologyPreview2 for anthology with index:" + anthologyIndex.ToString());
        }
    }

    /// <summary>
    /// Asks whether to take the higher tier. Yes goes to OnHigherTierQuestionYes and no to
    /// OnOfferwallPassCancelled; screen is used only in the log line.
    /// </summary>
    private void ShowHigherTierPassPopup(int screen)
    {
        string message = LocalizationManager2.Instance.GetLocalizedTextById(1438);
        GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2: offerwall pass higher tier question for tier " + screen.ToString());
        CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), message, LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), new UnityAction(OnHigherTierQuestionYes), new UnityAction(OnOfferwallPassCancelled), UiScreenId.popupOfferwallPassHigherTier, 0f, 28);
    }

    private void HideBackgroundJobAndRefresh()
    {
        if (backgroundJobIndicator.activeSelf)
        {
            backgroundJobIndicator.SetActive(false);

        }
        // The deferred refresh starts whether or not the indicator was visible.
        StartCoroutine(RunDeferredRefresh());
    }

    /// <summary>
    /// Sets the flag that GetBlockDownloadMissingAssets returns.
    /// </summary>
    public void SetBlockDownloadMissingLowPreview2Assets(bool sampleClassifier)
    {
        blockingPopupOpen = sampleClassifier;
    }

    /// <summary>
    /// Calls IgnoreFitToScreenChanged every 0.1 seconds with no exit condition. It runs until
    /// stopped or until Unity halts it with its GameObject.
    /// </summary>
    IEnumerator LobbyUpdateRoutine()
    {
        while (true)
        {
            UpdateHardAdTimer();
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Builds one reward line from every positive slot of offerwallAnnounceAmounts and zeroes each
    /// slot as it is added, so a reward is announced once.
    /// </summary>
    void ShowOfferwallRewards(UnityAction foto)
    {
        string msg = "";
        // The limited-offer flag is read before the loop zeroes slot 4.
        bool someContainedLimitedOffer = 0 < offerwallAnnounceAmounts[4];
        for (int i = 0; i < offerwallAnnounceAmounts.Length; ++i)
        {
            if (0 < offerwallAnnounceAmounts[i])
            {
                if (0 < msg.Length)
                {
                    msg += "   ";
                }
                string item = FormatCurrencyAmount(i);
                if (4 == i)
                {
                    // Slot 4's currency text is wrapped in TextMeshPro size, space and voffset
                    // tags to adjust its placement.
                    item = "<size=102%><space=" + "0.14" + "em><voffset=" + "0.035" + "em>" + item + "</voffset></size>";
                }
                // Example: amounts {5, 0, 0, 0, 2} give "+5" with slot 0's text, three spaces,
                // then "+2" with the wrapped slot 4 text.
                msg += "+" + offerwallAnnounceAmounts[i].ToString() + item;
                offerwallAnnounceAmounts[i] = 0; // mark it as announced
            }
        }

        offerwallAnnouncePending = false;

        // With nothing to announce, the callback runs at once and no popup appears.
        if (0 == msg.Length)
        {
            if (null != foto)
            {
                foto();
            }
            return;
        }

        string popupText = LocalizationManager2.Instance.GetLocalizedTextById(1338) + "\n\n<align=\"center\"><size=120%>" + msg;
        // Without a callback a one-button popup is used and popupShownThisSession records the
        // limited-offer flag. With a callback, both popup actions run it.
        if (null == foto)
        {
            popupShownThisSession = someContainedLimitedOffer;
            CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("rewardtitle"), popupText, LocalizationManager2.Instance.GetLocalizedText("collect"), UiScreenId.popupOfferwallRewards, 0f, 28);
        }
        else
        {
            CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("rewardtitle"), popupText, LocalizationManager2.Instance.GetLocalizedText("collect"), foto, foto, UiScreenId.popupOfferwallRewards, 0f, 28);
        }
    }

    private void ShowRandomAnthologyPreview()
    {
        // Requires more than one collection id. The random pick uses 1 as its lower bound.
        if (Account.Instance2.CollectionIds.Count > 1)
        {
            AssetAnthologyPreview2 preview = AssetLookup.FindAnthologyPreview2(Account.Instance2.CollectionIds[GameUtils.RandomIntRange(1, Account.Instance2.CollectionIds.Count)]);
            if (null != preview)
            {
                OpenFocusItem(preview);
            }
            GameUtils.LogDebugIfActive("excpt" + Account.Instance2.CollectionIds.Count.ToString());
        }
    }

    /// <summary>
    /// Counts failed lobby downloads. Below AppConfig.PageSize it retries silently; at the
    /// threshold it logs the failure, resets the count and asks the user to retry.
    /// </summary>
    private void HandleCdnDownloadRetry()
    {
        pendingSetupStep++;
        // With PageSize 3, failures 1 and 2 retry at once and failure 3 shows the popup. Its retry
        // button calls DownloadAssetBundleFolderLobby directly and leaves the counter at 0.
        if (pendingSetupStep >= AppConfig.PageSize)
        {
            CommonUserInterface.Instance.HideConnectingAnimation();
            FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.cdnActiv.ToString(), ClientEventCode.dldFail.ToString(), AnalyticsEventId.cdnWofToCut.ToString(), false, false);
            pendingSetupStep = 0;
            CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("cdnerror"), LocalizationManager2.Instance.GetLocalizedText("retry"), new UnityAction(DownloadAssetBundleFolderLobby), UiScreenId.popupCdnDownloadFailed, 0f, 28);
            return;
        }
        DownloadAssetBundleFolderLobby();
    }

    void HandleNotEnoughEnergyPopup()
    {
        // Any open rewards popover is hidden before the not-enough flow opens.
        if (rewardsPopover != null)
        {
            rewardsPopover.Hide();
        }
        OnPopupNotEnoughEnergyOrHardCurrencyGetMore();
    }

    /// <summary>
    /// Puts chips on a thumbnail. Search results use match chips; other filters use the entry's Id
    /// and tags.
    /// </summary>
    void ApplyThumbnailChips(ThumbnailItem item, int anthologyIndex, StoryFilter filter)
    {
        try
        {
            if (null == item)
            {
                return;
            }

            if (StoryFilter.filterSearch == filter)
            {
                ApplyThumbnailSearchMatch(item, anthologyIndex);
                return;
            }

            LobbyRequestInfo WorkAnthologyPreview = GetLocalizedEntry(anthologyIndex);
            if (null == WorkAnthologyPreview || null == WorkAnthologyPreview.Id)
            {
                // An entry missing or without an Id gets its chips cleared.
                item.SetCardChips(null, null);
                return;
            }

            List<string> workSceneContent = WorkAnthologyPreview.Tags;

            // Once an entry is marked selected, only its stored Name is passed, through the shared
            // ListStorage list that this call refills.
            if (WorkAnthologyPreview.IsSelected)
            {
                ListStorage.Clear();
                if (null != WorkAnthologyPreview.Name)
                {
                    ListStorage.Add(WorkAnthologyPreview.Name);
                }
                workSceneContent = ListStorage;
            }
            // On first use the label SetCardChips returns is saved as Name and the entry marked
            // selected. Later thumbnails of the same anthology then show the same chip.
            String temp = item.SetCardChips(WorkAnthologyPreview.Id, workSceneContent);
            if (!WorkAnthologyPreview.IsSelected)
            {
                WorkAnthologyPreview.Name = temp;
                WorkAnthologyPreview.IsSelected = true;
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// The count starts at 1 and the loop starts at index 1, so asset 0 is never examined but
    /// always counted. With 4 assets, of which 2 in slots 1–3 qualify, the result is 3.
    /// </summary>
    private int CountAnthologyMatches()
    {
        int count = 1;
        for (int i = 1; i < AssetsManager.Instance2.anthologyAssets.Count; ++i)
        {
            // An asset qualifies when the account has an entry for it and its header reports
            // romantic access for the scene index that entry gives for -1.
            if (null != Account.Instance2.FindEntryById(AssetsManager.Instance2.anthologyAssets[i].header.index) && AssetsManager.Instance2.anthologyAssets[i].header.IsRomanticHeaderAccessible(Account.Instance2.FindEntryById(AssetsManager.Instance2.anthologyAssets[i].header.index).GetProgress(-1)))
            {
                ++count;
            }
        }
        return count;
    }
}
