/*
 * Handles a set of lobby actions: an exchange-tile tap passes a chain of early exits before one
 * popup is chosen, lounge characters and environments of the current anthology get their asset
 * bundle downloads queued, per-entry lookups are cached, and the search header is laid out against
 * the scroll offset. QueueLoungeDownloads clears and refills the shared groupIndices,
 * environmentNames and lookEntries lists on each call, and TryQueueLoungeDownloads wraps it so a
 * thrown exception is logged and counts as zero downloads. Several paths reset blockingPopupOpen
 * once their popup is shown or their work ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public partial class SceneLobbyManager2 : MonoBehaviour
{
	/// <summary>
	/// Only tiles 0 to 2 are handled, and any failed gate returns without feedback. After the
	/// gates, the first matching case picks the popup: pass too low, then cooldown still running,
	/// then balance short, else confirmation.
	/// </summary>
	public void OnTileTapped(int tileIndex)
	{
		if (!offerwallEnabled)
		{
			return;
		}
		if (tileIndex < 0 || tileIndex >= 3)
		{
			return;
		}
		if (backendErrorShown)
		{
			return;
		}
		if (!Account.Instance2.HasValidSchedule())
		{
			return;
		}
		if (Localization.IsSessionReady())
		{
			return;
		}
		// A cost of zero or less marks the tile as not exchangeable. With cost 50, a sufficient
		// pass and no cooldown, a BestScore of 40 reaches the no-diamonds popup.
		int cost = GetWheelRewardIndex(tileIndex);
		if (cost <= 0)
		{
			return;
		}
		if (IsGamePassTooLow(tileIndex))
		{
			ShowExchangeLockedPopup(tileIndex);
		}
		else if (Account.Instance2.GetRemainingSeconds(tileIndex) > 0)
		{
			ShowExchangeCoolingPopup(tileIndex);
		}
		else if (Account.Instance2.BestScore.Value() < cost)
		{
			ShowNoDiamondsPopup();
		}
		else
		{
			// The tile is remembered only on the confirmation path, so every other outcome leaves
			// the previous value in place.
			exchangeTileIndex = tileIndex;
			ShowExchangeConfirmPopup(tileIndex);
		}
	}
	private void ShowLightModePopup()
	{
		// The restart-only branch is taken when the balance flag is set or story flag 16 is set.
		// The else branch calls AddToBucket with the same number 16 after it shows the choice
		// popup.
		if (GameBalance.Instance.IsEgssSet() || Account.Instance2.IsStoryFlagSet(16))
		{
			if (PlatformChecks.IsDisabledFlag())
			{
				// Both buttons call RestartApplication, so dismissing the popup restarts as well.
				// PlatformChecks.IsDisabledFlag selects between the btn0 and btn1 title texts.
				CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("lightmodebtn0") + " (" + LocalizationManager2.Instance.GetLocalizedText("ontitle").ToLower() + ")", LocalizationManager2.Instance.GetLocalizedText("lightmodeintrobody1"), LocalizationManager2.Instance.GetLocalizedText("ok"), RestartApplication, RestartApplication, UiScreenId.popupSignInSuccess, 0.2f);
			}
			else
			{
				CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("lightmodebtn1") + " (" + LocalizationManager2.Instance.GetLocalizedText("ontitle").ToLower() + ")", LocalizationManager2.Instance.GetLocalizedText("lightmodeintrobody2"), LocalizationManager2.Instance.GetLocalizedText("ok"), RestartApplication, RestartApplication, UiScreenId.popupSignInSuccess, 0.2f);
			}
		}
		else
		{
			CommonUserInterface.Instance.ShowGenericPopupWithTwoButtonsAndCloseOverride(LocalizationManager2.Instance.GetLocalizedText("lightmodetitle"), LocalizationManager2.Instance.GetLocalizedText("lightmodeintrobody"), LocalizationManager2.Instance.GetLocalizedText("lightmodebtn0"), LocalizationManager2.Instance.GetLocalizedText("lightmodebtn1"), SelectLiteGameMode, OnFullGameSelected, OnFullGameSelected, UiScreenId.popupTools, 0.15f);
			Account.Instance2.AddToBucket(16);
		}
	}
	private void HandleBackendResourcesChanged()
	{
		GameUtils.LogDebugIfEnabledFlag("OnBackendPassResourcesChangedType0");
	}
	private bool IsGamePassTooLow(int tileIndex)
	{
		// A negative index means the tile needs no pass, so it is never treated as locked.
		int requiredPass = ResolveAssetBundleIndex(tileIndex);
		if (requiredPass < 0)
		{
			return false;
		}
		// When the registry is not synced, or has no active game pass entry, the pass counts as
		// too low. Otherwise the types are compared: if 2 is required and PassType is 1, the
		// result is true.
		if (!EntryRegistry.IsSyncComplete())
		{
			return true;
		}
		PassProductInfo passInfo = EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true);
		if (passInfo == null)
		{
			return true;
		}
		return passInfo.PassType < requiredPass;
	}
	/// <summary>
	/// Returns how many downloads it queued. The three shared lists are cleared first, so null save
	/// data or an unknown group leaves them empty.
	/// </summary>
	private int QueueLoungeDownloads(StorySaveData saveData)
	{
		int queuedCount = 0;
		groupIndices.Clear();
		environmentNames.Clear();
		lookEntries.Clear();
		if (saveData == null)
		{
			return 0;
		}
		LoungeGroup group = AssetsManager.Instance2.lobbyDataAsset.GetLoungeCatalog().GetCategoryById(currentAnthology.header.index);
		if (group == null)
		{
			return 0;
		}
		ValueResolver resolver = new ValueResolver(saveData.Body);
		List<int> environmentIds = new List<int>();
		for (int i = 0; i < group.Characters.Count; i++)
		{
			// Before the lounge is ready, only characters in visited wardrobes count; once it is
			// ready, every character is considered.
			if (!isLoungeReady && !SceneStoryManager.LoungeCharacterInVisitedWardrobes(group.Characters[i], saveData))
			{
				continue;
			}
			bool hasLooks = false;
			LoungeCharacter character = new LoungeCharacter();
			character.Name = group.Characters[i].Name;
			character.EnvironmentIndex = group.Characters[i].EnvironmentIndex;
			for (int j = 0; j < group.Characters[i].Mappings.Count; j++)
			{
				ShopOfferRules offerRules = group.Characters[i].Mappings[j];
				// When ready, mappings are filtered by shop-mode listing; otherwise by eligibility
				// against the save data, using a resolver built from its body.
				if (isLoungeReady)
				{
					if (!SceneStoryManager.LoungeMappingListedInShopMode(offerRules))
					{
						continue;
					}
				}
				else if (!SceneStoryManager.LoungeMappingIsEligible(offerRules, saveData, eligibilityChecker, resolver))
				{
					continue;
				}
				// A mapping whose label resolves to a story NPC needs no story pack. Without one,
				// BaseAmount is the story id of the pack and must be positive and among the
				// anthology's available stories; for example, 12 missing from that list is logged
				// and skipped.
				bool hasNpc = null != AssetLookup.FindStoryNpc(offerRules.Label);
				if (offerRules.BaseAmount <= 0 && !hasNpc)
				{
					continue;
				}
				if (!hasNpc && offerRules.BaseAmount > 0 && !currentAnthology.header.availableStories.Contains(offerRules.BaseAmount))
				{
					GameUtils.LogDebugIfEnabled("[Lounge/lobby] look pack eps:" + offerRules.BaseAmount.ToString() + " is OUTSIDE the anthology's published story family - look not offered: " + offerRules.Label);
					continue;
				}
				// A character is added to lookEntries only if at least one mapping got this far.
				hasLooks = true;
				SessionState look = new SessionState();
				look.PrimaryLabel = offerRules.Label;
				look.SecondaryLabel = offerRules.ProductId;
				look.Description = offerRules.Headline;
				look.Identifier = offerRules.Description;
				look.IsActive = offerRules.IsHighlighted;
				look.Level = offerRules.SortOrder;
				look.Score = offerRules.MaxPurchases;
				look.IsLocked = SceneStoryManager.LoungeMappingIsLockedPreview(offerRules, saveData);
				look.SelectedSlot = offerRules.SlotIndex;
				look.Priority = offerRules.StartDay;
				look.Quantity = offerRules.EndDay;
				look.IsVisible = offerRules.HasAnyOwnership();
				look.TargetSlot = offerRules.OwnedCount;
				look.Kind = offerRules.Tier;
				look.Category = offerRules.Currency;
				look.Notes = offerRules.PriceCode;
				look.Index = offerRules.CooldownHours;
				// Both discount values are computed from server time when the look is built, not
				// when it is shown.
				look.Cursor = offerRules.GetDiscountedCountRuleFifteen(Account.Instance2.GetServerTime());
				look.Rank = offerRules.GetDiscountCountRuleTwenty(Account.Instance2.GetServerTime());
				look.Total = offerRules.RepeatCount;
				look.Anchor = offerRules.MinOwned;
				look.IsEnabled = offerRules.IsActive;
				look.Mode = offerRules;
				character.Looks.Add(look);
				// The NPC animation pack is queued for every accepted mapping but is not added to
				// queuedCount. Only the story pack of a non-NPC look is counted.
				QueueNpcAnimationPack(offerRules);
				if (!hasNpc)
				{
					AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStoryAssetPack, offerRules.BaseAmount, offerRules.BonusAmount, DownloadAction.startDownloadAndProceed);
					queuedCount++;
				}
			}
			if (hasLooks)
			{
				lookEntries.Add(character);
				// A negative environment index falls back to the save body's Kind. environmentIds
				// keeps each index once, however many characters share it.
				int environmentIndex = group.Characters[i].EnvironmentIndex;
				if (environmentIndex < 0)
				{
					environmentIndex = saveData.Body.Kind;
				}
				if (!environmentIds.Contains(environmentIndex))
				{
					environmentIds.Add(environmentIndex);
				}
			}
		}
		// Environments are visited in catalog order, and only those used by accepted characters
		// are kept. Their music count is added, and their index and name are recorded even when no
		// story pack is queued.
		for (int k = 0; k < group.Environments.Count; k++)
		{
			if (environmentIds.Contains(group.Environments[k].EnvironmentIndex))
			{
				queuedCount += QueueWardrobeMusicDownload(group.Environments[k]);
				groupIndices.Add(group.Environments[k].EnvironmentIndex);
				environmentNames.Add(group.Environments[k].EnvironmentName);
				// A story pack is queued only when no matching back environment is found, StoryId
				// is positive and the story is among the anthology's available stories.
				if (!(null != FindEnvironmentByName(backEnvironmentList, group.Environments[k].EnvironmentName, saveData)) && group.Environments[k].StoryId > 0)
				{
					if (!currentAnthology.header.availableStories.Contains(group.Environments[k].StoryId))
					{
						GameUtils.LogDebugIfEnabled("[Lounge/lobby] environment pack eps:" + group.Environments[k].StoryId.ToString() + " is OUTSIDE the anthology's published story family - not queued (environment:" + group.Environments[k].EnvironmentName + ")");
					}
					else
					{
						AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStoryAssetPack, group.Environments[k].StoryId, group.Environments[k].BundleName, DownloadAction.startDownloadAndProceed);
						queuedCount++;
					}
				}
			}
		}
		return queuedCount;
	}
	/// <summary>
	/// Results are cached per entryId. localeCandidates is passed to CollectFilterKeys and then
	/// copied into Tags. Description takes the first tag, and Name takes the first tag that passes
	/// CanFitCardChips with the Id, staying unset if none does.
	/// </summary>
	private LobbyRequestInfo GetLocalizedEntry(int entryId)
	{
		LobbyRequestInfo value;
		if (resultCache.TryGetValue(entryId, out value))
		{
			return value;
		}
		value = new LobbyRequestInfo();
		try
		{
			value.Id = CollectFilterKeys(entryId, localeCandidates);
			if (value.Id != null)
			{
				value.Tags.AddRange(localeCandidates);
				value.Description = ((value.Tags.Count > 0) ? value.Tags[0] : null);
				for (int i = 0; i < value.Tags.Count; i++)
				{
					if (CanFitCardChips(value.Id, value.Tags[i]))
					{
						value.Name = value.Tags[i];
						break;
					}
				}
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
		// A lookup with a null Id is cached only when one of the two balance flags is set;
		// otherwise it is retried on the next call. After an exception, the partly filled value is
		// still returned.
		if (value.Id != null || StoriesSearchBalance.HasSource() || GameBalance.Instance.IsFdlssSet())
		{
			resultCache[entryId] = value;
		}
		return value;
	}
	private void ShowRestartPopupIfIdle()
	{
		// Nothing happens unless the offerwall is enabled and neither manager is busy. Audio
		// settings are reset after the restart popup is shown.
		if (offerwallEnabled && !App42Manager.Instance.IsBusy() && !AssetsManager.Instance2.IsBusy())
		{
			CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("needtorestartgeneric"), LocalizationManager2.Instance.GetLocalizedText("ok"), RestartApplication, RestartApplication, UiScreenId.popupSignInSuccess, 0.2f);
			AudioManager.SharedInstance.ResetAudioSettings();
		}
	}
	private void StartLoadCoroutine()
	{
		StartCoroutine(RunPreloadRoutine());
	}
	public void ShowCardOptionsOrDownload()
	{
		// A positive pool limit decides by the current card's lock state; otherwise by whether
		// every visible collectable card is present. Either download path starts its coroutine and
		// returns without showing card options.
		int poolLimit = GameBalance.Instance.GetCcpoolLimit();
		bool needsDownload = false;
		if (poolLimit > 0)
		{
			needsDownload = !CardCarousel.Instance.IsCurrentCardLocked();
		}
		else
		{
			needsDownload = !AssetLookup.HasAllCollectableCards(CardCarousel.Instance.GetVisibleCards());
		}
		if (needsDownload)
		{
			if (poolLimit > 0)
			{
				StartCoroutine(PoolRoutine(poolLimit));
			}
			else
			{
				StartCoroutine(RunLobbyIntroRoutine());
			}
			return;
		}
		// An open offerwall popup is closed and the load counters are reset before card options
		// appear.
		if (isOfferwallOpen)
		{
			isOfferwallOpen = false;
			CommonUserInterface.Instance.HideGenericPopupNoButtons();
			ResetLoadCounters();
		}
		CommonUserInterface.Instance.HideConnectingAnimation();
		LobbyUserInterface.Instance.ShowPopupCardOptions(CardCarousel.Instance.GetCurrentCard(), null, GiftCardAction.purchaseCardLobby, "", cardVolumeSelector);
		blockingPopupOpen = false;
		// The thank-you popup needs the pending flag, more available ids than last recorded, and a
		// recorded count of zero or more. The volume number is the parsed code plus one, so 2 is
		// shown as 3 in place of XXX.
		if (hasPendingSaleThanks && Account.Instance2.AvailableIds.Count > lastKnownOfferCount && lastKnownOfferCount >= 0)
		{
			int volumeNumber = cardVolumeSelector.ParseIapSkuCode2() + 1;
			string message = LocalizationManager2.Instance.GetLocalizedText("cardvolsalethankings");
			message = message.Replace("XXX", volumeNumber.ToString());
			CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("onboardingthankyoutitle"), message, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupSeasonComplete);
		}
		// Both values are reset every time card options are shown, so the next increase is
		// measured from this point.
		hasPendingSaleThanks = false;
		lastKnownOfferCount = Account.Instance2.AvailableIds.Count;
	}
	private void RefreshDailyRewardTime()
	{
		if (dailyRewardTimer != null)
		{
			// The remaining time is truncated to whole seconds. With no timer, 86400 seconds (one
			// day) is used.
			RewardOption.dailyRewardFireTime = (int)dailyRewardTimer.GetRemainingSeconds();
		}
		else
		{
			RewardOption.dailyRewardFireTime = 86400;
		}
	}
	private void ShowExchangeCoolingPopup(int tileIndex)
	{
		// Text 1380 has its token and time placeholders filled from the tile label and the tile's
		// remaining cooldown.
		string message = LocalizationManager2.Instance.GetLocalizedTextById(1380).Replace("{token}", BuildNoWrapLabel(tileIndex)).Replace("{time}", LobbyRewardsPopover.ExchangeCooldownText(Account.Instance2.GetCooldownRemaining(tileIndex)));
		GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2: exchange cooling popup for tile " + tileIndex);
		CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), message, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupExchangeCooling, 0f);
	}
	private void RetryCdnDownload2()
	{
		// Each failure increments the counter. If PageSize were 3, calls one and two would restart
		// the load routine and the third would log analytics, reset the counter to zero and show
		// the retry or quit popup.
		cdnRetryCount2++;
		if (cdnRetryCount2 >= AppConfig.PageSize)
		{
			cdnRetryCount2 = 0;
			FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.cdnActiv.ToString(), ClientEventCode.dldFail.ToString(), AnalyticsEventId.cdnLbyToSpl.ToString());
			CommonUserInterface.Instance.HideConnectingAnimation();
			CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("cdnerror"), LocalizationManager2.Instance.GetLocalizedText("retry"), HandlePlayClick, QuitAndRestartApp, UiScreenId.popupCdnDownloadFailed);
			blockingPopupOpen = false;
		}
		else
		{
			StartCoroutine(LobbyLoadRoutine());
		}
	}
	private void ReloadProfileData()
	{
		CommonUserInterface.Instance.HideConnectingAnimation();
		cardIndex = 0;
		// The blocklist for the selected language is loaded before the reloads. If any reload step
		// throws, the remaining steps are skipped, but the profile is still opened.
		WordFilter.Instance.LoadLocaleBlocklist(LanguageManager.Instance.GetSelectedLanguage());
		try
		{
			AssetsManager.Instance2.profileDataAsset.Reload();
			BadgeUnlockTracker.Instance.ReloadBadgesSplitByComma();
			Account.Instance2.Profile.ReloadItems();
			Account.Instance2.Profile.ReloadThemes();
			Account.Instance2.Profile.ReloadFeed();
			Account.Instance2.Profile.ReloadFeed(foundationAccountFeed: true);
			BadgeUnlockTracker.Instance.UnlockNinthBadgeIfComplete();
			BadgeUnlockTracker.Instance.MarkProfileModifiedOnBadgeMismatch();
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
		OpenUserPublicProfile2(Account.Instance2.Profile);
		// The blocking flag stays set while the profile window is active.
		if (!ProfileItem2.profileWindowActive)
		{
			blockingPopupOpen = false;
		}
	}
	private void NotifyProfileThemeMiss(int themeId)
	{
		ProfileItem2 profileItem = GetProfileItem();
		if (null != profileItem)
		{
			profileItem.NotePublicProfileThemeMiss(themeId);
		}
	}
	private void ShowBackendErrorPopup6()
	{
		CommonUserInterface.Instance.HideConnectingAnimation();
		// The pending offerwall row is always reset. The red semaphore code routes to the
		// not-available handler; other codes show a generic error with the device id appended.
		pendingOfferwallRow = -1;
		if (OperationResultCode.redSemaphore == BackendOperationsManager.Instance2.GetLastOperationCode())
		{
			OnOfferwallRowClickNotAvailable();
		}
		else
		{
			CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("app42error") + " (" + Account.Instance2.DeviceId + ")", LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupBackendError);
		}
	}
	private void StartBackendSync()
	{
		StartCoroutine(RunLobbyRoutine3());
	}
	private void HandleOperationComplete(StoryFilter filter)
	{
		StartFilterCoroutine(filter);
	}
	/// <summary>
	/// On an exception, 0 is returned, but the shared lists may already be partly filled, because
	/// they are cleared at the start.
	/// </summary>
	private int TryQueueLoungeDownloads(StorySaveData saveData)
	{
		try
		{
			return QueueLoungeDownloads(saveData);
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
		return 0;
	}
	private void HideLookPopup()
	{
		dailyReturnRewardsManager.Hide();
		lastPopupKey = "";
		// The coroutine handle and the running flag are cleared together after stopping it, so a
		// later start sees no running routine.
		if (dailyReturnCoroutine != null)
		{
			StopCoroutine(dailyReturnCoroutine);
			dailyReturnCoroutine = null;
			isCoroutineRunning = false;
		}
		UnloadProfileData();
	}
	private void UpdateSearchButtonLayout()
	{
		try
		{
			// If any reference is missing, the method returns before changing the layout.
			if (null == searchButton || null == headerRect || null == headerGroup || null == searchButtonButton || null == scrollView0Content)
			{
				return;
			}
			// The button hides once the content offset reaches 256 or before initialization, and
			// shows again below 256 once initialized.
			if (scrollView0Content.offsetMax.y >= 256f || !isInitialized)
			{
				if (searchButton.activeSelf)
				{
					searchButton.SetActive(value: false);
				}
			}
			else if (scrollView0Content.offsetMax.y < 256f && !searchButton.activeSelf && isInitialized)
			{
				searchButton.SetActive(value: true);
			}
			if (!searchButton.activeSelf)
			{
				return;
			}
			// Alpha fades linearly with the offset: 128 gives 0.5. The button stays interactable
			// while alpha is above 0.1, that is, while the absolute offset is below 230.4.
			headerGroup.alpha = Mathf.Clamp01(1f - Mathf.Abs(scrollView0Content.offsetMax.y) / 256f);
			if (headerGroup.alpha > 0.1f)
			{
				searchButtonButton.interactable = true;
			}
			else
			{
				searchButtonButton.interactable = false;
			}
			// The header is reset to its anchor each call, then moved by 0.6 of the offset, so 100
			// moves it 60.
			LayoutHelper.SetAnchoredPosition(headerRect, searchBarAnchorPosition);
			if (NarrowScreenScaler.ScreenIsTooNarrow(850f))
			{
				NarrowScreenScaler.showLogs = false;
				// Logging is switched off around the scale calculation. A scale of 0.9 gives a =
				// 0.1, adding a horizontal shift of 30.
				float a = Mathf.Abs(1f - NarrowScreenScaler.CalculateNewScaleUtil(850f, AspectRatioPreset.aspectRatio225));
				NarrowScreenScaler.showLogs = true;
				a = Mathf.Clamp01(a);
				LayoutHelper.OffsetAnchoredPosition(headerRect, 300f * a, scrollView0Content.offsetMax.y * 0.6f);
			}
			else
			{
				LayoutHelper.OffsetAnchoredPosition(headerRect, 0f, scrollView0Content.offsetMax.y * 0.6f);
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
	}
	private void OnProfileSaveCancelled()
	{
		GameUtils.LogDebugIfEnabled("OnPopupProfileSaveCutsceneInputCancel");
	}
	/// <summary>
	/// Returns a new list in the input order, keeping items whose title has non-empty text in the
	/// selected language. Null input or missing assets give an empty list, and an exception returns
	/// the items kept so far.
	/// </summary>
	private List<Options2> FilterLocalizedItems(List<Options2> items)
	{
		List<Options2> list = new List<Options2>();
		try
		{
			if (items == null || null == AssetsManager.Instance2 || null == AssetsManager.Instance2.lobbyDataAsset)
			{
				return list;
			}
			ExploreConceptCatalog exploreCatalog = AssetsManager.Instance2.lobbyDataAsset.GetExploreCatalog();
			LanguageCode selectedLanguage = LanguageManager.Instance.GetSelectedLanguage();
			for (int i = 0; i < items.Count; i++)
			{
				string text = exploreCatalog.ReadExplorePartZero(items[i].Title, selectedLanguage);
				if (text != null && text.Length != 0)
				{
					list.Add(items[i]);
				}
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
		return list;
	}
}
