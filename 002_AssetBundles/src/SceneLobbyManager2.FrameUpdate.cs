/*
 * Handles the lobby's per-frame work and a set of lobby actions: daily return rewards, "coming
 * soon" popups, chapter restarts, suggested cards parsed from save data, the search bar, footer
 * sale text and starting a chapter. Update runs every frame. It fades the story-complete
 * particles, then, while offerwallEnabled is set, drives timers, footer refreshes, and the
 * visibility, alpha and parallax offset of the side panels from the main scroll content's vertical
 * offset. It finally shows asset loading progress as a percentage. Many handlers share lobby
 * fields such as currentAnthology, anthologyData and isDailyReturnLoading, plus the static
 * CalendarSnapshot state, and log exceptions through GameUtils.LogException3 instead of letting
 * them propagate.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public partial class SceneLobbyManager2 : MonoBehaviour
{
	/// <summary>
	/// Returns true when the daily return window was opened. When a refresh interval is configured
	/// but no snapshot exists yet, it starts a connection once and reports whether that request is
	/// still pending. Without a rewards manager, or after a logged exception, it returns false.
	/// </summary>
	private bool TryShowDailyReward()
	{
		try
		{
			if (null == dailyReturnRewardsManager)
			{
				return false;
			}
			CalendarSnapshot snapshot = CalendarSnapshot.Current;
			if (ShouldShowDailyReward(snapshot))
			{
				ShowDailyReturnRewards(snapshot);
				return true;
			}
			// A missing snapshot with a positive interval means the calendar has not been fetched
			// yet, so it is requested here instead of being treated as "nothing to show".
			if (0 < Account.Instance2.RefreshInterval && null == snapshot)
			{
				BeginConnectingOnce();
				return dailyReturnRequestPending;
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
		return false;
	}

	private void StartFilterCoroutine(StoryFilter filter)
	{
		StartCoroutine(ShowContent(filter));
	}

	private void RefreshIfLobbyScreen()
	{
		if (ScreenStack.PeekScreen() != UiScreenId.screenLobby)
		{
			return;
		}
		UpdateCurrencyTexts();
	}

	/// <summary>
	/// Succeeds only when the caller's article index matches currentPortraitIndex and the pending
	/// array is non-empty. The array handed out is the very instance held in pendingSpriteNames, so
	/// changes to it are seen by the lobby.
	/// </summary>
	public static bool TryGetFocusCardWords(int articleIndex, out string[] words)
	{
		words = null;
		if (null == Instance || Instance.pendingSpriteNames == null || Instance.pendingSpriteNames.Length == 0 || articleIndex != Instance.currentPortraitIndex)
		{
			return false;
		}
		words = Instance.pendingSpriteNames;
		return true;
	}
	/// <summary>
	/// Checks the discontinued-language case first, then the hiatus tag, and each shows its own
	/// popup and stops. An exception in these checks is logged and falls through to the generic
	/// coming-soon popup.
	/// </summary>
	public void OnPlaySoonClick()
	{
		try
		{
			if (null != AssetsManager.Instance2.lobbyDataAsset && AssetsManager.Instance2.lobbyDataAsset.IsLocalizationMissing(LanguageManager.Instance.GetSelectedLanguage()))
			{
				CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("discontinuedtitle"), LocalizationManager2.Instance.GetLocalizedText("discontinueddesc"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupComingSoon, 0f, 28);
				return;
			}
			if (null != currentAnthology)
			{
				AnthologyScore franch2 = RecordRegistry.GetRecordDescriptionOrLog(currentAnthology.header.index);
				if (franch2 != null && franch2.HasHiatusTag())
				{
					CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("onhiatustitle"), LocalizationManager2.Instance.GetLocalizedText("onhiatusdesc"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupComingSoon, 0f, 28);
					return;
				}
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
		// The message is the localized description followed by the next-update interval for the
		// selected language in italic rich text, e.g. desc + " <i>" + interval + "</i>.".
		// Languages not listed below use the En field. Without lobby data the bare description is
		// shown.
		string message = LocalizationManager2.Instance.GetLocalizedText("comingsoondesc");
		if (null != AssetsManager.Instance2.lobbyDataAsset)
		{
			if (LanguageManager.Instance.GetSelectedLanguage() == LanguageCode.ru)
			{
				message = message + " <i>" + AssetsManager.Instance2.lobbyDataAsset.nextUpdateIntervalRu + "</i>.";
			}
			else if (LanguageManager.Instance.GetSelectedLanguage() == LanguageCode.tr)
			{
				message = message + " <i>" + AssetsManager.Instance2.lobbyDataAsset.nextUpdateIntervalTr + "</i>.";
			}
			else if (LanguageManager.Instance.GetSelectedLanguage() == LanguageCode.pl)
			{
				message = message + " <i>" + AssetsManager.Instance2.lobbyDataAsset.nextUpdateIntervalPl + "</i>.";
			}
			else if (LanguageManager.Instance.GetSelectedLanguage() == LanguageCode.es)
			{
				message = message + " <i>" + AssetsManager.Instance2.lobbyDataAsset.nextUpdateIntervalEs + "</i>.";
			}
			else if (LanguageManager.Instance.GetSelectedLanguage() == LanguageCode.de)
			{
				message = message + " <i>" + AssetsManager.Instance2.lobbyDataAsset.nextUpdateIntervalDe + "</i>.";
			}
			else if (LanguageManager.Instance.GetSelectedLanguage() == LanguageCode.ro)
			{
				message = message + " <i>" + AssetsManager.Instance2.lobbyDataAsset.nextUpdateIntervalRo + "</i>.";
			}
			else if (LanguageManager.Instance.GetSelectedLanguage() == LanguageCode.cz)
			{
				message = message + " <i>" + AssetsManager.Instance2.lobbyDataAsset.nextUpdateIntervalCz + "</i>.";
			}
			else if (LanguageManager.Instance.GetSelectedLanguage() == LanguageCode.fr)
			{
				message = message + " <i>" + AssetsManager.Instance2.lobbyDataAsset.nextUpdateIntervalFr + "</i>.";
			}
			else
			{
				message = message + " <i>" + AssetsManager.Instance2.lobbyDataAsset.nextUpdateIntervalEn + "</i>.";
			}
		}
		CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("comingsoontitle"), message, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupComingSoon, 0f, 28);
	}

	/// <summary>
	/// Alpha is clamped to 0..1, but raycasts are blocked only when f is at least 0.999. So f = 0.5
	/// gives a half-visible bar that ignores taps, and f = 1.2 gives alpha 1 with taps enabled.
	/// </summary>
	private void SetSearchBarAlpha(float f)
	{
		if (null != lobbySearchBar && null != lobbySearchBar.canvasGroup)
		{
			lobbySearchBar.canvasGroup.alpha = Mathf.Clamp01(f);
			lobbySearchBar.canvasGroup.blocksRaycasts = f >= 0.999f;
		}
	}

	/// <summary>
	/// Builds saveData.Body.Effects from LastSceneName, a ';'-separated list of entries with at
	/// least four ':'-separated fields (key, flag, order, value). Effects is cleared first, so
	/// every early return leaves it empty.
	/// </summary>
	private void LoadSuggestedCards(StorySaveData saveData)
	{
		saveData.Body.Effects = new List<TextJoiner>();
		isLoungeExpanded = false;
		try
		{
			if (null == AssetsManager.Instance2.profileDataAsset)
			{
				return;
			}
			JSONArray jSONArray = AssetsManager.Instance2.profileDataAsset.GetProfileData();
			if (null == (JSONNode)jSONArray || saveData.Body.LastSceneName == null || saveData.Body.LastSceneName.Length == 0)
			{
				return;
			}
			int num = currentAnthology.header.GetChapterOrder(saveData.Header.GetCurrentProgressIndex());
			string[] array = saveData.Body.LastSceneName.Split(';');
			List<TextJoiner> list = new List<TextJoiner>();
			for (int i = 0; i < array.Length; i++)
			{
				string[] array2 = array[i].Split(':');
				if (array2.Length < 4)
				{
					continue;
				}
				// A key that parses as an integer marks the lounge as expanded and ends parsing
				// immediately. Effects then stays empty because the assignment after the loop is
				// never reached.
				string text = array2[0].Replace(" ", string.Empty);
				int result2 = 0;
				if (int.TryParse(text, out result2))
				{
					isLoungeExpanded = true;
					return;
				}
				int result3 = 0;
				int result4 = 0;
				int result5 = 0;
				// Entries with non-numeric fields, or whose key the story manager rejects, are
				// skipped. For "abc:1:5:3" the key is "abc", result3 = 1, result4 = 5 and result5
				// = 3.
				if (!int.TryParse(array2[1], out result3) || !int.TryParse(array2[2], out result4) || !int.TryParse(array2[3], out result5) || !SceneStoryManager.LoungeSnapshotSpriteUsable(text))
				{
					continue;
				}
				int num2 = FindSpriteIndex(jSONArray, currentAnthology.header.index, text);
				if (num2 >= 0)
				{
					JSONObject asObject = jSONArray[num2].AsObject;
					TextJoiner item = new TextJoiner
					{
						FirstNumber = currentAnthology.header.index,
						Head = ((string)asObject["var"]).Replace(" ", string.Empty) + currentAnthology.header.index,
						Tail = ((string)asObject["sprite"]).Replace(" ", string.Empty),
						SixthNumber = num2,
						SecondNumber = result4,
						EighthNumber = result4,
						ThirdNumber = result5,
						NinthNumber = ((asObject["mins"] != null) ? asObject["mins"].AsInt : 0),
						TenthNumber = ((asObject["mine"] != null) ? asObject["mine"].AsInt : 0),
						EleventhNumber = ((asObject["wdb"] != null) ? asObject["wdb"].AsInt : 0)
					};
					// Unlocked when the current chapter order is past "mins", or equal to it with
					// Progress[0] at least "mine". For example, order 3, mins 3, mine 2 and
					// Progress[0] 2 gives true. If neither holds, the eligibility checker gets a
					// second chance.
					bool flag = num > item.NinthNumber || (num == item.NinthNumber && !(saveData.Header.Progress[0] < item.TenthNumber));
					if (!flag && null != eligibilityChecker)
					{
						flag = eligibilityChecker.EndNotBeforeAltStrict(item.NinthNumber, item.TenthNumber);
					}
					bool flag2 = IsWardrobeItemAvailable(item.EleventhNumber, saveData);
					// SeventhNumber is 1 only when the entry's flag field was 1, the chapter
					// condition holds and the wardrobe item is available. Otherwise it is 0.
					item.SeventhNumber = ((result3 == 1 && flag && flag2) ? 1 : 0);
					list.Add(item);
				}
			}
			// Selection sort, descending by SecondNumber. For example, 2, 7, 4 becomes 7, 4, 2.
			// Each pass takes the first maximum found, and swaps can reorder entries with equal
			// values.
			for (int j = 0; j < list.Count; j++)
			{
				int num3 = j;
				for (int k = j + 1; k < list.Count; k++)
				{
					if (list[k].SecondNumber > list[num3].SecondNumber)
					{
						num3 = k;
					}
				}
				if (num3 != j)
				{
					TextJoiner value = list[j];
					list[j] = list[num3];
					list[num3] = value;
				}
			}
			saveData.Body.Effects = list;
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
	}

	/// <summary>
	/// Returns the text up to the first space, or the whole text when there is none. For example,
	/// "Red Dragon" becomes "Red".
	/// </summary>
	private static string GetShortCardName(int cardIndex)
	{
		string text = Localization.GetStringByOffset(cardIndex);
		int num = text.IndexOf(' ');
		if (num < 0)
		{
			return text;
		}
		return text.Substring(0, num);
	}

	private void ResumeAndRefresh()
	{
		CommonUserInterface.Instance.ResumeUX();
		ShowGamePassesScreen();
	}

	/// <summary>
	/// Acquires the pooled timer lazily and only once, so repeated calls keep the same instance.
	/// </summary>
	private void EnsureOfferTimer()
	{
		if (spinsTimer == null)
		{
			spinsTimer = PooledTimer.Acquire(1000000f);
		}
	}

	public void ResetAndReload()
	{
		try
		{
			cachedText = null;
			RefreshGroupedContent(false);
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
	}

	/// <summary>
	/// A failed lookup of the restore descriptor is logged and treated as "no descriptor", which
	/// skips the language check below.
	/// </summary>
	public void RestartChapter()
	{
		PlayerProgress playerProgress = null;
		try
		{
			playerProgress = focusItem.GetComponent<FocusItem>().chapterSnapshotsItem.GetLastChapterSnapshotRestoreDesc();
		}
		catch (Exception ex)
		{
			playerProgress = null;
			GameUtils.LogException3(ex);
		}
		// English and Russian skip this check. For other languages, a story that does not support
		// the selected language for this progress opens the coming-soon popup and aborts the
		// restart.
		if (playerProgress != null && LanguageManager.Instance.GetSelectedLanguage() != LanguageCode.en && LanguageManager.Instance.GetSelectedLanguage() != LanguageCode.ru)
		{
			try
			{
				AssetStoryHeader assetStoryHeader = null;
				if (null != currentAnthology)
				{
					assetStoryHeader = AssetLookup.FindStoryHeaderByIndex(currentAnthology.header.availableStories[playerProgress.Score]);
				}
				if (null != assetStoryHeader && !IsLanguageSupported(assetStoryHeader, playerProgress.Lives, -1, LanguageManager.Instance.GetSelectedLanguage()))
				{
					OnPlaySoonClick();
					return;
				}
			}
			catch (Exception ex2)
			{
				GameUtils.LogException3(ex2);
			}
		}
		// RestorePack runs before RemoveSceneChoice, so the choice removed is the one at the
		// restored progress index. Both server and local calls use the same composed story/slot
		// id.
		HideStoryRestartPopup();
		anthologyData.RestorePack();
		BackendOperationsManager.Instance2.PostponeRequestRestartChapterOrStory(Account.ComposeId2(currentStory.index, Account.Instance2.GetSaveSlotForStory(currentStory.index)));
		Account.Instance2.RemoveSceneChoice(Account.ComposeId2(currentStory.index, Account.Instance2.GetSaveSlotForStory(currentStory.index)), anthologyData.Header.GetCurrentProgressIndex());
		UpdateAnthologyFocus(anthologyPreview2);
		OnPlayClickStart();
	}

	/// <summary>
	/// The fade runs while the timer is non-negative and loses one unit every three seconds. At or
	/// below 0.001 it is pinned to -1, which stops the fade and the per-frame tint updates.
	/// </summary>
	private void Update()
	{
		if (_storyCompleteParticlesTimer >= 0f)
		{
			try
			{
				_storyCompleteParticlesTimer -= Time.deltaTime / 3f;
				for (int i = 0; i < themesParticles.Count; i++)
				{
					if (null != themesParticles[i])
					{
						themesParticles[i].GetComponent<Renderer>().material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, _storyCompleteParticlesTimer));
					}
				}
				if (_storyCompleteParticlesTimer <= 0.001f)
				{
					_storyCompleteParticlesTimer = -1f;
				}
			}
			catch (Exception ex)
			{
				GameUtils.LogException3(ex);
			}
		}
		UpdateVisibleThumbnails();
		if (offerwallEnabled)
		{
			RefreshFreeDiamondsNotification();
			UpdateEnergyTimer();
			UpdateFreeDiamondsNotification2();
			// currentAlpha serves as a one-second countdown, so footer sale text and badges
			// refresh about once per second rather than every frame.
			currentAlpha -= Time.deltaTime;
			if (currentAlpha <= 0f)
			{
				currentAlpha = 1f;
				UpdateFooterSaleText();
				UpdateFooterRewardBadges();
			}
			RefreshDailyRewardTime();
			// The shuffle button hides once the content scrolls to 256 or more, or when the right
			// panel is not moving. It shows again only when both conditions reverse.
			if ((scrollView0Content.offsetMax.y >= 256f || !isRightPanelMoving) && shuffleButton.gameObject.activeSelf)
			{
				shuffleButton.gameObject.SetActive(value: false);
			}
			else if (scrollView0Content.offsetMax.y < 256f && !shuffleButton.gameObject.activeSelf && isRightPanelMoving)
			{
				shuffleButton.gameObject.SetActive(value: true);
			}
			if (shuffleButton.gameObject.activeSelf)
			{
				// Alpha falls linearly with scroll distance from zero: y = 128 gives 0.5 and y =
				// -64 gives 0.75. It is forced to 0 without an active page indicator, and the
				// button accepts taps only above 0.1.
				rightPanelGroup.alpha = Mathf.Clamp01(1f - Mathf.Abs(scrollView0Content.offsetMax.y) / 256f);
				if (!IsPageIndicatorActive())
				{
					rightPanelGroup.alpha = 0f;
				}
				if (rightPanelGroup.alpha > 0.1f)
				{
					shuffleButtonButton.interactable = true;
				}
				else
				{
					shuffleButtonButton.interactable = false;
				}
				LayoutHelper.ApplyAnchor(rightPanelRect, rightPanelStartPosition);
				// On narrow screens the right panel shifts horizontally by 300 times the clamped
				// scale difference. The logging flag is off during that calculation and then set
				// to true. Vertically the panel follows the scroll at 0.6 of its offset.
				if (NarrowScreenScaler.ScreenIsTooNarrow(850f))
				{
					NarrowScreenScaler.showLogs = false;
					float num = Mathf.Abs(1f - NarrowScreenScaler.CalculateNewScaleUtil(850f, AspectRatioPreset.aspectRatio225));
					NarrowScreenScaler.showLogs = true;
					num = Mathf.Clamp01(num);
					LayoutHelper.SetAnchoredOffset(rightPanelRect, 300f * num, scrollView0Content.offsetMax.y * 0.6f);
				}
				else
				{
					LayoutHelper.SetAnchoredOffset(rightPanelRect, 0f, scrollView0Content.offsetMax.y * 0.6f);
				}
			}
			UpdateSearchButtonLayout();
			// The left panel uses the same show/hide rule as the shuffle button, with a 1024
			// threshold.
			if ((scrollView0Content.offsetMax.y >= 1024f || !isLeftPanelMoving) && recommendedSetupButton.gameObject.activeSelf)
			{
				recommendedSetupButton.gameObject.SetActive(value: false);
			}
			else if (scrollView0Content.offsetMax.y < 1024f && !recommendedSetupButton.gameObject.activeSelf && isLeftPanelMoving)
			{
				recommendedSetupButton.gameObject.SetActive(value: true);
			}
			if (recommendedSetupButton.gameObject.activeSelf)
			{
				// Fully opaque from 0 to 512. Above 512 it fades out by 1024 (y = 768 gives 0.5),
				// and below 0 it fades out by -128 (y = -64 gives 0.5).
				if (scrollView0Content.offsetMax.y >= 512f)
				{
					leftPanelGroup.alpha = Mathf.Clamp01(1f - Mathf.Abs(scrollView0Content.offsetMax.y - 512f) / 512f);
				}
				else if (scrollView0Content.offsetMax.y < 0f)
				{
					leftPanelGroup.alpha = Mathf.Clamp01(1f - Mathf.Abs(scrollView0Content.offsetMax.y) / 128f);
				}
				else
				{
					leftPanelGroup.alpha = 1f;
				}
				LayoutHelper.ApplyAnchor(leftPanelRect, leftPanelStartPosition);
				LayoutHelper.SetAnchoredOffset(leftPanelRect, 0f, scrollView0Content.offsetMax.y * 0.6f);
			}
		}
		// Progress is read every frame but pushed to the connecting animation only unless
		// doNotUpdatePercent is set. The "0" format rounds, so 0.456 shows "46%".
		float num2 = AssetsManager.Instance2.GetLoadingProgressSnapshot().GetProgress();
		if (!doNotUpdatePercent)
		{
			CommonUserInterface.Instance.UpdateConnectionAnimationProgress((num2 * 100f).ToString("0") + "%");
		}
	}

	/// <summary>
	/// Builds a cutscene record for the card id taken from the event dispatcher. A non-empty
	/// environment id replaces the env text as the title. RecordVersion is BaseIndex + 1.
	/// </summary>
	public void ViewCardCutsceneLobby()
	{
		int num = EventDispatcher.Instance.GetIntDataC();
		IncrementSettings incrementSettings = CardCarousel.Instance.FindStatByIdBis(num);
		TextRecord textRecord = new TextRecord
		{
			Title = JsonRecordTable.Instance.ReadEnvText(num)
		};
		string environmentId = AssetLookup.GetEnvironmentIdForCardBody(num);
		if (environmentId.Length > 0)
		{
			textRecord.Title = environmentId;
		}
		textRecord.SectionCount = 2;
		textRecord.Category = incrementSettings.DisplayName;
		textRecord.Label = JsonRecordTable.Instance.ReadMidText(num);
		textRecord.BaseIndex = JsonRecordTable.Instance.ReadAntCount(num);
		textRecord.RecordVersion = textRecord.BaseIndex + 1;
		int num2 = JsonRecordTable.Instance.ReadEpiValue(num);
		// A non-negative supplementary pack index overrides the episode value, so eps 4 with pack
		// 2 yields Detail "abs4asp2".
		int packIndex = AssetLookup.GetSupplementaryPackIndex(num);
		if (packIndex >= 0)
		{
			num2 = packIndex;
		}
		textRecord.Detail = "abs" + JsonRecordTable.Instance.ReadEpsValue(num) + "asp" + num2;
		textRecord.Body = "abs" + JsonRecordTable.Instance.ReadMpsValue(num) + "asp" + JsonRecordTable.Instance.ReadMpiValue(num);
		textRecord.Placement = incrementSettings;
		ViewCutsceneLobby(textRecord);
	}

	/// <summary>
	/// isDailyReturnLoading is set even when a non-zero ActiveIndex sends the flow to the error
	/// popup and returns.
	/// </summary>
	private void StartVoiceoverLoad()
	{
		CommonUserInterface.Instance.ResetConnectingAnimationState();
		isDailyReturnLoading = true;
		if (0 != CalendarSnapshot.ActiveIndex)
		{
			ShowBackendErrorPopup5();
			return;
		}
		// Counts pending ids greater than 1, and the rewards popup opens only when there is more
		// than one. For example, PendingIds [1, 3, 5] gives 2 and opens it.
		int num = 0;
		for (int i = 0; i < CalendarSnapshot.PendingIds.Count; i++)
		{
			if (CalendarSnapshot.PendingIds[i] > 1)
			{
				num++;
			}
		}
		GameUtils.LogDebugIfEnabledFlag("voiceover" + num);
		HideLookPopup();
		UpdateCurrencyTexts();
		UpdateFreeDiamondsNotification();
		RefreshGemPillText();
		if (num > 1)
		{
			ShowDailyRewardsPopup(CalendarSnapshot.PendingIds, CalendarSnapshot.PendingSummaries);
		}
		CheckDailyReturnReward();
	}

	private void AddPageIndicator()
	{
		Instantiate(pageIndicatorPrefab, pageIndicatorsParent);
		scrollView1Controller.UpdateIndicatorsButtonsSize();
	}

	private static string GetFilterKey(StoryFilter filter)
	{
		string text = filter.ToString();
		if (text.StartsWith(" instead of "))
		{
			text = text.Substring("".Length);
		}
		else if (text.StartsWith(""))
		{
			text = text.Substring("loungetitles".Length);
		}
		return text.ToLowerInvariant();
	}

	/// <summary>
	/// The collect button of the daily rewards window: collects today's calendar reward on the server
	/// (HandleDailyReturnRewards shows what was paid).
	/// </summary>
	public void BeginLoadingScene()
	{
		// The loading flag blocks repeated taps. The static CalendarSnapshot state is reset before
		// the coroutine starts, so earlier ids and summaries are not reused.
		if (!isDailyReturnLoading)
		{
			isDailyReturnLoading = true;
			CalendarSnapshot.ActiveIndex = -1;
			CalendarSnapshot.PendingIds = new List<int>();
			CalendarSnapshot.PendingSummaries = new List<int>();
			CommonUserInterface.Instance.ShowConnectingAnimation(96);
			StartCoroutine(RunLobbyStartupSequence());
		}
	}

	private void OnStartRefresh()
	{
		StopLobbyParticles();
	}

	/// <summary>
	/// A null record is ignored. A positive count after "asp", on a platform that is not always
	/// ready, shows a popup and stops. Otherwise the record is stored and persistent bundles are
	/// unloaded before the folder download starts.
	/// </summary>
	public void ViewCutsceneLobby(TextRecord textRecord)
	{
		if (textRecord == null)
		{
			return;
		}
		if (textRecord.ParseOcnmAfterAsp() > 0 && !PlatformChecks.IsAlwaysReady())
		{
			CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText(""), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
			return;
		}
		cutsceneData = textRecord;
		AssetsManager.Instance2.UnloadPersistentAssetBundles();
		DownloadAssetBundleFolderLobby();
	}

	/// <summary>
	/// Acts only when the reopen flag is set for a lobby card purchase. It clears the flag so it
	/// fires once, and reopens options only if counts are still above zero after the refresh.
	/// </summary>
	public void OnPopupCardOptionsReopen()
	{
		if (PopupCardOptions.reopenCardOptionsFlag && PopupCardOptions.showType == GiftCardAction.purchaseCardLobby)
		{
			if (cardVolumeSelector != null)
			{
				hasPendingSaleThanks = true;
			}
			PopupCardOptions.reopenCardOptionsFlag = false;
			CardCarousel.Instance.RefreshAllCounts();
			if (CardCarousel.Instance.GetTotalCount() > 0)
			{
				ShowCardOptionsOrDownload();
			}
		}
	}

	/// <summary>
	/// An already-selected search chip restarts the content coroutine and recenters at once.
	/// Otherwise the chip is activated. The pulse runs in both cases.
	/// </summary>
	private void ApplySearchFilter()
	{
		try
		{
			if (IsFilterItemSelected())
			{
				StartFilterCoroutine(StoryFilter.filterSearch);
				scrollView2Controller.SetItemOnCenterImmediate(filterItemInstance.transform);
			}
			else
			{
				ActivateFilterItem2(StoryFilter.filterSearch);
			}
			PulseSearchFilterChip();
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
	}

	private void ShowDailyReturnRewards(CalendarSnapshot snapshot)
	{
		GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2: daily return rewards window opens, something waits: " + snapshot.AnyQuotaPositive());
		dailyReturnRewardsManager.Show(snapshot);
		LoadDailyReturnPortrait();
	}

	private void StartFooterRoutine()
	{
		StartCoroutine(RunDailyCheckRoutine());
	}

	/// <summary>
	/// With a live card volume sale, "{percent}" in the localized text is replaced by the maximum
	/// discount (30 gives "30") and coloured orange. Otherwise text 815 is shown in white.
	/// </summary>
	private void UpdateFooterSaleText()
	{
		try
		{
			if (null == footerRewardsLabel)
			{
				return;
			}
			OfferRecord offerRecord = EntryRegistry2.FindEntryOverThreshold(LiveOfferKind.liveOfferCardsVolSale);
			if (offerRecord != null)
			{
				footerRewardsLabel.SetText(LocalizationManager2.Instance.GetLocalizedTextById(footerSaleTextIndex).Replace("{percent}", offerRecord.MaxDiscount9().ToString()), true);
				footerRewardsLabel.color = highlightOrangeColor;
			}
			else
			{
				footerRewardsLabel.SetText(LocalizationManager2.Instance.GetLocalizedTextById(815), true);
				footerRewardsLabel.color = Color.white;
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
	}

	/// <summary>
	/// When the kill switch is set or no search dictionary exists, lobby state is reset and the bar
	/// stays hidden. Otherwise any pending coroutine is stopped before the new animation starts,
	/// and its handle is kept in idleCoroutine.
	/// </summary>
	private void ShowSearchBar(bool animate)
	{
		try
		{
			if (null == lobbySearchBar || null == GetExtraFixedContent())
			{
				return;
			}
			if (GameBalance.Instance.IsFdlssSet() || !StoriesSearchBalance.HasSource())
			{
				GameUtils.LogDebugIfEnabled("SceneLobbyManager2.ShowSearchBar() - search unavailable (kill switch / dictionary), the search button goes away");
				ResetLobbyState();
				return;
			}
			isReady = true;
			SetSearchButtonOn(true);
			StopPendingCoroutine();
			idleCoroutine = StartCoroutine(RunPopupAnimation(true, animate));
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
	}

	/// <summary>
	/// Counts ThumbnailItems, including inactive ones, under every non-null grid whose filter is
	/// the search filter.
	/// </summary>
	private int CountThumbnailsInFilter()
	{
		int num = 0;
		for (int i = 0; i < filterGrids.Count; i++)
		{
			if (null != filterGrids[i] && StoryFilter.filterSearch == filterGrids[i].GetComponent<GridController>().filter)
			{
				num += filterGrids[i].GetComponentsInChildren<ThumbnailItem>(includeInactive: true).Length;
			}
		}
		return num;
	}

	/// <summary>
	/// Lobby music starts only when Multiplier equals 1. Each non-null particle system is activated
	/// before Play is called.
	/// </summary>
	private void PlayLobbyEntrance()
	{
		if (1 == Account.Instance2.Multiplier)
		{
			AudioManager.SharedInstance.PlayMusic("lobby", true, -1f, false);
		}
		for (int i = 0; i < lobbyParticles.Count; i++)
		{
			if (null != lobbyParticles[i])
			{
				lobbyParticles[i].gameObject.SetActive(value: true);
				lobbyParticles[i].Play();
			}
		}
		EnableCanvases();
		EnableCameras();
		StartCoroutine(BuildStartupRoutine());
	}

	/// <summary>
	/// Stops running asset operations and records progress before any request. CycleIndex is reset
	/// and AnthologyCounter incremented. The save sync is queued before the start-play request,
	/// which uses one callback for both of its result arguments.
	/// </summary>
	public void OnPlayClickExecute()
	{
		blockingPopupOpen = true;
		HideRewardsPopover();
		AssetsManager.Instance2.ForceStopAllOperations();
		if (anthologyData != null)
		{
			Account.Instance2.ApplyStoryProgress(anthologyData, 0);
		}
		if (collectionData != null)
		{
			collectionData.CycleIndex = 0;
			collectionData.AnthologyCounter++;
			currentlyPlayingAnthology = collectionData.AnthologyIndex;
		}
		BackendOperationsManager.Instance2.QueueRequestSaveSyncMoment(null, "startPlayChapter");
		BackendOperationsManager.Instance2.RequestStartPlayChapter(onStartPlayChapterResult, onStartPlayChapterResult, Account.ComposeId2(currentStory.index, Account.Instance2.GetSaveSlotForStory(currentStory.index)), currentFocusIndex, currentlyPlayingAnthology, false);
		CommonUserInterface.Instance.ShowConnectingAnimation(96);
		AdsManagerLP.Instance.RefreshAdUnits();
		ApplicationFocusManager.Deactivate();
	}
}
