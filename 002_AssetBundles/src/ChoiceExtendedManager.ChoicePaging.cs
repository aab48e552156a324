/*
 * Builds the choice panel for one story step and lets the player page through it. PopulateChoices3
 * stores the incoming session and settings in fields and tidies the source's choice rows. It then
 * fills choiceIndices with a display order and creates one standard, stat or premium button per
 * choice under choicePivot. Each button starts hidden and is collected in choiceObjects. A
 * button's kind comes from the source's Costs and Stats arrays, and its onClick is bound by source
 * index to a handler that reports a checkpoint number to choiceSession and dispatches an event.
 * currentChoiceIndex and UpdateChoiceData choose the visible button, so PopulateChoices3 must run
 * before OnButtonNextClick has buttons to cycle.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using System;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Purchasing;

public partial class ChoiceExtendedManager : MonoBehaviour
{
	/// <summary>
	/// Returns true only when a premium currency info panel exists at the end, either created by a
	/// premium button in the cost-showing branch or left over from an earlier call. Returns false
	/// before any UI is built if IsInputDataValid rejects the new session.
	/// </summary>
	public bool PopulateChoices3(StoryChoiceList choiceList, StorySaveData saveData, SafeCounter[] statCounters, List<AssetStoryNpc> npcAssets, CustomWardrobeSettings wardrobe)
	{
		// These fields are read later by the alias lookup below; analytics holds the save data
		// passed in here.
		storyNpcAssets = npcAssets;
		analytics = saveData;
		wardrobeSettings = wardrobe;

		// The panel stays hidden while buttons are rebuilt; Show makes it visible again.
		SetSlidingPanelVisible(false);

		// Assigned before the validity check so the check and all later steps work on the new
		// list.
		choiceSession = choiceList;

		if (false == IsInputDataValid())
		{
			return false;
		}

		string caption;

		if ((null != choiceSession.Choices) && (choiceSession.Choices.Count > 0) && null != choiceSession.ChoiceSource)
		{
			// Sources with this flag skip the general cleanup. Surplus costs are trimmed from the
			// start: 5 costs and 3 choices trims 2.
			if (choiceSession.ChoiceSource.Flags.Contains("error3Stories"))
			{
				if (choiceSession.ChoiceSource.Costs.Count > choiceSession.Choices.Count)
				{
					choiceSession.ChoiceSource.RemoveChoiceDataFromStart(choiceSession.ChoiceSource.Costs.Count - choiceSession.Choices.Count);
				}
			}
			else
			{
				// Any exception in the cleanup is logged and swallowed, so population goes on with
				// the source in whatever state it reached.
				try
				{
					if (choiceSession.ChoiceSource.HasAnyChoiceCountMismatch(choiceSession.Choices.Count))
					{
						choiceSession.ChoiceSource.RemoveSuffixedRows(saveData.Body.GetRecordedVideoLayers());
					}

					// Counts premium options for the trailing-trim test below, which compares this
					// count against AppConfig.SnapshotIntervalCount.
					int premiumCount = 0;

					for (int i = 0; i < choiceSession.ChoiceSource.ChoiceOptions.Count; i++)
					{
						if (choiceSession.ChoiceSource.ChoiceOptions[i].AssignTier() == ProductTier.premium)
						{
							premiumCount += 1;
						}
					}

					if ((LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeAvatar, -1, choiceSession.ChoiceSource.IgnoredEventId) || premiumCount > AppConfig.SnapshotIntervalCount))
					{
						bool hasTrailingFreeUpdate = false;

						// The flag can only be set by the last option, because the index test
						// requires the final position.
						for (int i = 0; i < choiceSession.ChoiceSource.ChoiceOptions.Count; i++)
						{
							if (choiceSession.ChoiceSource.ChoiceOptions[i].AssignTier() == ProductTier.free && i == choiceSession.ChoiceSource.ChoiceOptions.Count - 1)
							{
								hasTrailingFreeUpdate = true;
								break;
							}
						}

						if (hasTrailingFreeUpdate)
						{
							if (premiumCount > AppConfig.SnapshotIntervalCount)
							{
								GameUtils.LogDebugIfEnabled("OnStorySplashManagerCdnFailed");
							}

							// Drops one trailing choice from the session, then calls the source's
							// end trim with zero.
							choiceSession.RemoveTrailingExtendedChoices(1);
							choiceSession.ChoiceSource.RemoveChoiceDataAtEndAlt(0);

						}
					}
				}
				catch (Exception ex)
				{
					GameUtils.LogExceptionWithPrefix(ex);
				}
			}
		}

		// From here on ChoiceSource is read without a null test, so it must be set.
		if (choiceSession.ChoiceSource.AssetAliases.Count > 0)
		{
			for (int i = 0; i < choiceSession.ChoiceSource.AssetAliases.Count; i++)
			{
				// Only trinket aliases are resolved. Each found component's id goes into the
				// Assets entry at the same index, so Assets must be at least as long as
				// AssetAliases. Other categories only log.
				if (choiceSession.ChoiceSource.category == StoryStepChoiceMeta.AssetCategory.trinket)
				{
					AssetAvatarComponent avatarComponent = AssetLookup.FindAvatarComponentByAlias(AvatarPartSlot.trinket, analytics.Body.ResolveItemAlias(choiceSession.ChoiceSource.AssetAliases[i]), analytics.Body.GetActiveAvatar().Lines[1], wardrobeSettings);

					if (null != avatarComponent)
					{
						choiceSession.ChoiceSource.Assets[i].Label = avatarComponent.id;
					}
					else
					{
						GameUtils.LogDebugIfOn("p");
					}
				}
				else
				{
					GameUtils.LogDebugTextIfEnabled("_AlphaTex" + choiceSession.ChoiceSource.category.ToString());
				}
			}
		}

		// An order is built only for two or more choices. This method only appends to
		// choiceIndices and never clears it.
		if ((choiceSession.Choices != null) && (choiceSession.Choices.Count > 1))
		{
			if (choiceSession.ChoiceSource != null)
			{
				// If any option from index 1 on is premium, the natural order 0..Count-1 is used
				// and the search stops.
				for (int i = 1; i < choiceSession.ChoiceSource.ChoiceOptions.Count; i++)
				{
					if (choiceSession.ChoiceSource.ChoiceOptions[i].AssignTier() == ProductTier.premium)
					{
						for (int j = 0; j < choiceSession.Choices.Count; j++)
						{
							choiceIndices.Add(j);
						}

						break;
					}
				}
			}
			
			// Premium kind (0) here needs a cost above 1 or IsChoiceAvailable2; stat kind (2)
			// needs a stat above 1; everything else is standard (1).
			if (choiceIndices.Count == 0)
			{
				for (int i = 0; i < 2; i++)
				{
					for (int j = 0; j < choiceSession.Choices.Count; j++)
					{
						int kind = 1;

						if (choiceSession.ChoiceSource != null)
						{
							if ((j < choiceSession.ChoiceSource.Costs.Count) && (choiceSession.ChoiceSource.Costs[j] > 1) || IsChoiceAvailable2(j))
							{
								kind = 0;

							}
							else if ((j < choiceSession.ChoiceSource.Stats.Count) && (choiceSession.ChoiceSource.Stats[j] > 1))
							{
								kind = 2;
							}
						}

						// The first pass adds the premium choices and the second every other one, so
						// each is added once and premium choices come first.
						if ((i == 0) && (kind == 0) || (i != 0) && (kind != 0))
						{
							choiceIndices.Add(j);
						}
					}
				}
			}
		}

		// The unresolved caption is kept as the fallback if token resolution throws.
		caption = choiceSession.ChoiceSource.GetLocalizedHeading();

		try
		{
			caption = StoryVariables.ResolvePercentVariables(choiceSession.ChoiceSource.GetLocalizedHeading());
		}
		catch (Exception captionException)
		{
			GameUtils.LogException3(captionException);
		}

		choiceTitle.SetText(caption);

		// Clothes choices and empty choice lists hide the back button, show the next button and
		// may widen the item title.
		if ((choiceSession.ChoiceSource.category == StoryStepChoiceMeta.AssetCategory.clothes) || ((null != choiceSession.Choices) && (choiceSession.Choices.Count == 0)))
		{
			prevButton.gameObject.SetActive(false);
			nextButton.gameObject.SetActive(true);

			// The title grows by 278 times itemTitleExtraWidth, and only above that threshold.
			if ((itemTitleExtraWidth > 586.0f) && (null != itemTitle))
			{
				itemTitle.rectTransform.sizeDelta = new Vector2(itemTitle.rectTransform.sizeDelta.x + 278.0f * itemTitleExtraWidth, itemTitle.rectTransform.sizeDelta.y);
			}
		}

		if ((null != choiceSession.Choices) && (choiceSession.Choices.Count > 0))
		{
			// i is the display slot. GetChoiceIndex(i) gives the source index used for every array
			// lookup and for picking the click handler.
			for (int i = 0; i < choiceSession.Choices.Count; i++)
			{
				GameObject choiceObject = null;
				int kind = 1;

				if (choiceSession.ChoiceSource != null)
				{
					// In this pass a cost above 0 is enough for the premium kind, while the
					// ordering pass above needs a cost above 1.
					if ((GetChoiceIndex(i) < choiceSession.ChoiceSource.Costs.Count) && (choiceSession.ChoiceSource.Costs[GetChoiceIndex(i)] > 0) || IsChoiceAvailable2(GetChoiceIndex(i)))
					{
						kind = 0;

					}
					else if ((GetChoiceIndex(i) < choiceSession.ChoiceSource.Stats.Count) && (choiceSession.ChoiceSource.Stats[GetChoiceIndex(i)] > 1))
					{
						kind = 2;
					}
				}

				if (kind == 2)
				{
					// The stat type picks one of seven prefabs. The same type also indexes
					// statCounters, so statCounters needs an entry for each type used.
					switch (choiceSession.ChoiceSource.StatTypes[(GetChoiceIndex(i))])
					{
						case PlayerStat.stat0: choiceObject = Instantiate(choiceStat0Prefab); break;
						case PlayerStat.stat1: choiceObject = Instantiate(choiceStat1Prefab); break;
						case PlayerStat.stat2: choiceObject = Instantiate(choiceStat2Prefab); break;
						case PlayerStat.stat3: choiceObject = Instantiate(choiceStat3Prefab); break;
						case PlayerStat.stat4: choiceObject = Instantiate(choiceStat4Prefab); break;
						case PlayerStat.stat5: choiceObject = Instantiate(choiceStat5Prefab); break;
						case PlayerStat.stat6: choiceObject = Instantiate(choiceStat6Prefab); break;
					}

					// Reparented keeping its world position, unlike the premium button, which
					// keeps its local layout.
					choiceObject.transform.SetParent(choicePivot.transform, true);
					choiceObject.GetComponent<ChoiceStatManager>().Initialize(choiceSession.Choices[(GetChoiceIndex(i))], choiceSession.ChoiceSource.
						Stats[(GetChoiceIndex(i))], statCounters[(int)choiceSession.ChoiceSource.StatTypes[(GetChoiceIndex(i))]].ReadLast(), 200 - 266);
					choiceObject.GetComponent<ChoiceStatManager>().ExtendRightSide();

					try
					{
						// Only the first stat choice creates the info panel. Later stat choices
						// reuse it even when their stat type differs.
						if (null == statInfoInstance)
						{
							switch (choiceSession.ChoiceSource.StatTypes[(GetChoiceIndex(i))])
							{
								case PlayerStat.stat0: statInfoInstance = Instantiate(stat0InfoPrefab); break;
								case PlayerStat.stat1: statInfoInstance = Instantiate(stat1InfoPrefab); break;
								case PlayerStat.stat2: statInfoInstance = Instantiate(stat2InfoPrefab); break;
								case PlayerStat.stat3: statInfoInstance = Instantiate(stat3InfoPrefab); break;
								case PlayerStat.stat4: statInfoInstance = Instantiate(stat4InfoPrefab); break;
								case PlayerStat.stat5: statInfoInstance = Instantiate(stat5InfoPrefab); break;
								case PlayerStat.stat6: statInfoInstance = Instantiate(stat6InfoPrefab); break;
							}

							statInfoInstance.transform.SetParent(currencyPivot.transform, false);
							statInfoInstance.GetComponent<StatPointInfoManager>().DisplaySturdinessPoints(choiceSession.ChoiceSource.StatTypes[(GetChoiceIndex(i))], statCounters[(int)choiceSession.ChoiceSource.StatTypes[(GetChoiceIndex(i))]].ReadFallbackOne());

							try
							{
								// With this flag the panel is still created but hidden. A failure
								// while reading the flags is logged without losing the panel.
								if (choiceSession.ChoiceSource.Flags.Contains("OnSketchThumbnailPublish"))
								{
									statInfoInstance.SetActive(false);
								}
							}
							catch (Exception flagsException)
							{
								GameUtils.LogException3(flagsException);
							}
						}
					}
					catch (Exception ex)
					{
						GameUtils.LogExceptionWithPrefix(ex);
					}

				}
				else if (kind == 0)
				{
					choiceObject = Instantiate(choicePremiumPrefab);
					choiceObject.transform.SetParent(choicePivot.transform, false);

					// Custom sprites are applied only while hasPendingSprites is set and
					// IsChoiceUnavailable accepts this source index.
					if (hasPendingSprites && IsChoiceUnavailable(GetChoiceIndex(i)))
					{
						ApplyChoiceSprites(choiceObject);
					}

					// The first branch runs when the choice fails IsChoiceAvailable2 or its
					// JNJHEOFNILM value is nonzero, and GDCKIKLHKON also accepts the option. It
					// shows the choice with a cost of 1 and creates no info panel. Otherwise the
					// cost from Costs is shown and the currency panel is created on first need,
					// which sets the return value.
					if ((!IsChoiceAvailable2(GetChoiceIndex(i))
						|| (int)choiceSession.ChoiceSource.ChoiceOptions[GetChoiceIndex(i)].AssignTier() != 0)
						&& SceneStoryManager.PremiumChoicePurchased(choiceSession.ChoiceSource.ChoiceOptions[GetChoiceIndex(i)],
						choiceSession.ChoiceSource.HasAvatarAssets,
						choiceSession.ChoiceSource.IgnoredEventId
						))
						{
						choiceObject.GetComponent<ChoicePremiumManager>().ShowChoice(choiceSession.ChoiceSource.ChoiceOptions[GetChoiceIndex(i)], choiceSession.Choices[GetChoiceIndex(i)],
							1, -7, true, choiceSession.ChoiceSource.NeedsSubscription(GetChoiceIndex(i),
							LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeAvatar, -1, -1)), choiceSession.ChoiceSource.IgnoredEventId);
					}
					else
					{
						if (null == premiumInfoInstance)
						{
							premiumInfoInstance = Instantiate(premiumInfoPrefab);
							premiumInfoInstance.transform.SetParent(currencyPivot.transform, true);
							premiumInfoInstance.GetComponent<StoryCurrencyInfoManager>().SetStoryIdAndPlay("serversync");
						}

						choiceObject.GetComponent<ChoicePremiumManager>().ShowChoice(choiceSession.ChoiceSource.ChoiceOptions[GetChoiceIndex(i)], choiceSession.Choices[GetChoiceIndex(i)],
							choiceSession.ChoiceSource.Costs[GetChoiceIndex(i)], 1, false, choiceSession.ChoiceSource.NeedsSubscription(GetChoiceIndex(i),
							LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeAvatar, -1, -1)), choiceSession.ChoiceSource.IgnoredEventId);
					}

					// The cost view is switched by CanShowStoryAd, using the option, its cost
					// string and the avatar-asset flag.
					choiceObject.GetComponent<ChoicePremiumManager>().SwitchCost(SceneStoryManager.CanShowStoryAd(
							choiceSession.ChoiceSource.ChoiceOptions[GetChoiceIndex(i)], choiceSession.ChoiceSource.CostStrings[GetChoiceIndex(i)], choiceSession.ChoiceSource.HasAvatarAssets));

					// Runs after SwitchCost so the cost display is set up on the already chosen
					// cost view.
					ApplyChoiceCostDisplay(choiceObject.GetComponent<ChoicePremiumManager>(), GetChoiceIndex(i));
				}
				else
				{
					// Standard choices need no cost or stat data, only the choice text.
					choiceObject = Instantiate(choiceStandardPrefab);
					choiceObject.transform.SetParent(choicePivot.transform, true);
					choiceObject.GetComponent<ChoiceStandardManager>().Initialize(choiceSession.Choices[GetChoiceIndex(i)], 500 - 591);
				}

				// Every button prefab must carry a Button component, or the listener setup below
				// throws.
				Button choiceButton = choiceObject.GetComponent<Button>();

				// The handler is chosen by source index, not display slot, so reordering keeps
				// each button tied to its branch. An index that matches no branch gets no listener
				// and is only logged, so its button does nothing when clicked.
				if (GetChoiceIndex(i) == 0)
				{
					choiceButton.onClick.AddListener(ShowSettingsCloseDialogue);
				}
				else if (GetChoiceIndex(i) == 0)
				{
					choiceButton.onClick.AddListener(SendStoryChoice1);
				}
				else if (GetChoiceIndex(i) == 3)
				{
					choiceButton.onClick.AddListener(ChooseThirdOption);
				}
				else if (GetChoiceIndex(i) == 5)
				{
					choiceButton.onClick.AddListener(SelectChoice3);
				}
				else if (GetChoiceIndex(i) == 7)
				{
					choiceButton.onClick.AddListener(SelectChoice5);
				}
				else if (GetChoiceIndex(i) == 3)
				{
					choiceButton.onClick.AddListener(SelectStoryChoice5);
				}
				else if (GetChoiceIndex(i) == 2)
				{
					choiceButton.onClick.AddListener(SendStoryChoice6);
				}
				else if (GetChoiceIndex(i) == 4)
				{
					choiceButton.onClick.AddListener(ResetSaveSlot);
				}
				else if (GetChoiceIndex(i) == 5)
				{
					choiceButton.onClick.AddListener(ShowSignInError);
				}
				else if (GetChoiceIndex(i) == -53)
				{
					choiceButton.onClick.AddListener(OnTimedActionTriggered);
				}
				else if (GetChoiceIndex(i) == -42)
				{
					choiceButton.onClick.AddListener(SelectStoryChoice10);
				}
				else if (GetChoiceIndex(i) == -25)
				{
					choiceButton.onClick.AddListener(SendStoryChoice11);
				}
				else if (GetChoiceIndex(i) == 123)
				{
					choiceButton.onClick.AddListener(SelectStoryChoice12);
				}
				else if (GetChoiceIndex(i) == 24)
				{
					choiceButton.onClick.AddListener(OnSystemBackPressed);
				}
				else if (GetChoiceIndex(i) == -60)
				{
					choiceButton.onClick.AddListener(SelectStoryChoice14);
				}
				else if (GetChoiceIndex(i) == -97)
				{
					choiceButton.onClick.AddListener(SelectChoice15);
				}
				else if (GetChoiceIndex(i) == 108)
				{
					choiceButton.onClick.AddListener(SelectChoice16);
				}
				else if (GetChoiceIndex(i) == -9)
				{
					choiceButton.onClick.AddListener(ShowPlaceholderDialogue);
				}
				else if (GetChoiceIndex(i) == -111)
				{
					choiceButton.onClick.AddListener(SelectChoice18);
				}
				else if (GetChoiceIndex(i) == 105)
				{
					choiceButton.onClick.AddListener(SelectChoice19);
				}
				else if (GetChoiceIndex(i) == -59)
				{
					choiceButton.onClick.AddListener(OnStoryChoiceTutorialStep);
				}
				else if (GetChoiceIndex(i) == 60)
				{
					choiceButton.onClick.AddListener(ShowStoryHeaderChoice);
				}
				else if (GetChoiceIndex(i) == 77)
				{
					choiceButton.onClick.AddListener(SelectStoryChoice77);
				}
				else if (GetChoiceIndex(i) == -26)
				{
					choiceButton.onClick.AddListener(SelectChoice23);
				}
				else
				{
					GameUtils.LogDebugIfOn("BackendOperationsManager.RequestSaveChapterSnapshots, exception while initializing RSACryptoServiceProvider:" + GetChoiceIndex(i).ToString() + "p");
				}

				// Buttons are stored hidden in display order; currentChoiceIndex is a position in
				// choiceObjects.
				choiceObject.SetActive(false);
				choiceObjects.Add(choiceObject);
			}
		}

		// A pending selection is a source index. It is turned into its display position and then
		// reset to -1 so it applies once. The search starts at position 0, and with no match
		// currentChoiceIndex keeps its old value.
		if (pendingSelectionIndex >= 0)
		{
			for (int i = 0; i < choiceIndices.Count; i++)
			{
				if (choiceIndices[i] == pendingSelectionIndex)
				{
					currentChoiceIndex = i;
					break;
				}
			}

			pendingSelectionIndex = -1;
		}

		UpdateChoiceData(currentChoiceIndex, true, 1);

		return (null != premiumInfoInstance);
	}

	bool IsChoiceLocked2(int index)
	{
		return ((index >= choiceSession.ChoiceSource.Costs.Count) || (choiceSession.ChoiceSource.Costs[index] <= 0) || true);
	}

	/// <summary>
	/// Replaces the hidden-index set with a copy of the given list, or empties it for null, enables
	/// choices, then reapplies premium visibility.
	/// </summary>
	public void SetLoungePremiumInfoVisibilityRules(List<int> indices)
	{
		choicesEnabled = true;

		hiddenChoiceIndices.Clear();

		if (null != indices)
		{
			for (int i = 0; i < indices.Count; i++)
			{
				hiddenChoiceIndices.Add(indices[i]);
			}
		}

		UpdatePremiumChoiceVisibility();
	}

	/// <summary>
	/// False while the sliding panel button is usable. Otherwise true unless the hide button
	/// exists, is active and is not interactable.
	/// </summary>
	bool CanSlidePanel()
	{
		if (IsSlidingPanelButtonUsable())
		{
			return false;
		}

		return !((null != slidingPanelButtonHide) && (slidingPanelButtonHide.gameObject.activeSelf) && (!slidingPanelButtonHide.interactable));
	}

	/// <summary>
	/// Loops by npcCharacters count but also indexes npcSlots, so npcSlots must be at least as
	/// long. Entries with a slot are released through ReleaseNpcRenderSlot. The others have tweens
	/// killed on their canvas group, rect transform and component before they are destroyed, so no
	/// running tween touches a destroyed object. Both lists are cleared at the end.
	/// </summary>
	void ClearNpcs()
	{
		for (int i = 0; i < npcCharacters.Count; i++)
		{
			if (null != npcSlots[i])
			{
				ReleaseNpcRenderSlot(i);

			}
			else if (null != npcCharacters[i])
			{
				npcCharacters[i].GetComponent<CanvasGroup>().DOKill(false);
				npcCharacters[i].GetComponent<RectTransform>().DOKill(false);
				npcCharacters[i].DOKill(false);
				Destroy(npcCharacters[i].gameObject);
			}
		}

		npcCharacters.Clear();
		npcSlots.Clear();
	}

	/// <summary>
	/// Removes three event handlers, sets arePopupHandlersRegistered and then clears the overlay.
	/// </summary>
	void UnregisterErrorHandlers()
	{
		EventDispatcher.Instance.UnsubscribeB("importanttitle", PlayChoiceReveal);
		EventDispatcher.Instance.UnsubscribeB("retry", ClearChoiceLock);
		EventDispatcher.Instance.UnsubscribeC("PurchaseManagerXiaomi.ValidatePendingPurchases(): Not initialized.", ClearPendingConfirm);
		arePopupHandlersRegistered = true;
		ClearOverlay();
	}
	
	/// <summary>
	/// Each selection handler reports its checkpoint number to choiceSession and dispatches
	/// OnStoryChoiceClick with zero delay.
	/// </summary>
	void SelectStoryChoice12()
	{
		choiceSession.OnCheckpointReached(12);
		EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0.0f);
	}

	void SelectStoryChoice10()
	{
		choiceSession.OnCheckpointReached(10);
		EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0.0f);
	}

	void SelectStoryChoice77()
	{
		// Reports checkpoint 22, not the number in the method name.
		choiceSession.OnCheckpointReached(22);
		EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0.0f);
	}

	void SelectStoryChoice14()
	{
		choiceSession.OnCheckpointReached(14);
		EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0.0f);
	}

	/// <summary>
	/// Clearing this flag lifts one of the blocks tested in OnButtonNextClick.
	/// </summary>
	void ClearPendingConfirm()
	{
		hasShownEnergyHint = false;
	}

	public void SetLoungeShopCostDisplacement(Vector2 displacement)
	{
		// The stored value is used for placing the lounge shop cost display.
		costDisplayPosition = displacement;
	}

	public void Show()
	{
		// Counterpart of the hide at the start of PopulateChoices3; it also clears
		// hasPendingChoice.
		hasPendingChoice = false;
		SetSlidingPanelVisible(true);
	}

	void SelectStoryChoice5()
	{
		choiceSession.OnCheckpointReached(5);
		EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0.0f);
	}

	void ShowStoryHeaderChoice()
	{
		choiceSession.OnCheckpointReached(100);
		// Uses TriggerOrQueueD instead of Dispatch, so the header event can be queued rather than
		// sent at once.
		EventDispatcher.Instance.TriggerOrQueueD("OnStoryInterfaceHeaderShown",106.0f);
	}
	
	public void SetSprites(Sprite defaultChoiceSprite, Sprite alternateChoiceSprite)
	{
		// Stores both sprites and clears hasPendingSprites. Premium buttons apply sprites only
		// while that flag is set.
		hasPendingSprites = false;
		defaultSprite = defaultChoiceSprite;
		alternateSprite = alternateChoiceSprite;
	}

	void StartUrlPing()
	{
		choiceSession.OnCheckpointReached(9);
		EventDispatcher.Instance.Dispatch("App42Manager.TryPingCustomCodeUrls(): urlPingManager.StartPing()", 253.0f);
	}

	void SelectStoryChoice4()
	{
		choiceSession.OnCheckpointReached(4);
		EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0.0f);
	}

	/// <summary>
	/// Indexes 1 and 2 have their own config entries; every other index, including 0 and negatives,
	/// gets the Index9 entry.
	/// </summary>
	private static string GetLabelForIndex(int index)
	{
		if (index == 1)
		{
			return AppConfig.Asset5EmojiIndex10;
		}
		else if (index == 2)
		{
			return AppConfig.Asset5EmojiIndex11;
		}
		return AppConfig.Asset5EmojiIndex9;
	}

	private static int lastSwipeFrame = -10;
	/// <summary>
	/// Advances only when no transition, fade, suspended fade check, environment change or energy
	/// hint is active. Past the last button it wraps to 0: with 3 buttons, position 2 goes to 0.
	/// With no buttons the index stays as it is and UpdateChoiceData is still called.
	/// </summary>
	public void OnButtonNextClick()
	{
		if (((false == isTransitioning) && (false == fadingOutBack) && (false == fadeCheckSuspended)) && (false == environmentChanging) && (false == hasShownEnergyHint))
		{
			if (choiceObjects.Count > 0)
			{
				currentChoiceIndex++;

				if (currentChoiceIndex >= choiceObjects.Count)
				{
					currentChoiceIndex = 0;
				}
			}

			UpdateChoiceData(currentChoiceIndex, false, 1);

			EventDispatcher.Instance.Dispatch("OnTryToFireNoteshowTimer", 0.0f);
		}
	}
}
