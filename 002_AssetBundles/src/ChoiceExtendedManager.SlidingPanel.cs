/*
 * Fills a sliding choice panel from a story session and keeps it current. PopulateChoices2 stores
 * the session and save data, adjusts the choice source, and builds choiceIndices, a list that maps
 * each display position to an original choice index. It then makes a stat, premium or standard
 * button for each position and binds its click to a handler chosen by the original index.
 * currentChoiceIndex is the viewed display position, and the refresh and visibility methods
 * translate through choiceIndices to re-initialize one premium button or toggle the shared premium
 * info panel. PopulateChoices2 must run first, because every other method reads choiceSession.
 */
using System;
using System.Collections.Generic;
using TMPro;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class ChoiceExtendedManager : MonoBehaviour
{
	/// <summary>
	/// Shows the premium info panel only when the viewed choice is available, is not in
	/// hiddenChoiceIndices, has no shop currency and is not already purchased. It returns early if
	/// choices are disabled or the panel was never created. An exception is logged, and if it
	/// happens before SetActive the panel keeps its previous visibility.
	/// </summary>
	private void UpdatePremiumChoiceVisibility()
	{
		if (!choicesEnabled || (UnityEngine.Object)null == (UnityEngine.Object)premiumInfoInstance)
		{
			return;
		}
		try
		{
			int viewedRemappedChoiceIndex = GetViewedRemappedChoiceIndex();
			bool flag = viewedRemappedChoiceIndex >= 0 && IsChoiceAvailable(viewedRemappedChoiceIndex) && !hiddenChoiceIndices.Contains(viewedRemappedChoiceIndex);
			// Any non-negative result from GetShopCurrencyChecked hides the panel. When no choice
			// is viewed, -1 is used so the call is skipped.
			if ((viewedRemappedChoiceIndex >= 0 ? choiceSession.ChoiceSource.GetShopCurrencyChecked(viewedRemappedChoiceIndex) : -1) >= 0)
			{
				flag = false;
			}
			// The bounds check protects the ChoiceOptions lookup, because a remapped index can
			// exceed the number of options.
			if (flag && viewedRemappedChoiceIndex < choiceSession.ChoiceSource.ChoiceOptions.Count && SceneStoryManager.PremiumChoicePurchased(choiceSession.ChoiceSource.ChoiceOptions[viewedRemappedChoiceIndex], choiceSession.ChoiceSource.HasAvatarAssets, choiceSession.ChoiceSource.IgnoredEventId))
			{
				flag = false;
			}
			// The fade's start delay is cleared only when a hidden panel is about to be shown; a
			// panel that is already visible is left untouched.
			if (flag && !premiumInfoInstance.activeSelf)
			{
				AnimationCanvasGroupAlpha component = premiumInfoInstance.GetComponent<AnimationCanvasGroupAlpha>();
				if ((UnityEngine.Object)null != (UnityEngine.Object)component)
				{
					component.delayAtStart = 0f;
				}
			}
			premiumInfoInstance.SetActive(flag);
		}
		catch (Exception e)
		{
			GameUtils.LogException3(e);
		}
	}

	/// <summary>
	/// Binds three dispatcher event names to the panel's handlers; each call adds the three
	/// subscriptions again.
	/// </summary>
	private void RegisterEventListeners()
	{
		EventDispatcher.Instance.Subscribe("", new UnityAction(PlayChoiceReveal));
		EventDispatcher.Instance.Subscribe("liveOfferId", new UnityAction(ResetNavigationCooldown));
		EventDispatcher.Instance.Subscribe("abpft", new UnityAction(ClearPendingConfirm));
	}

	/// <summary>
	/// Prefers the canvas group held by the player slot and falls back to a CanvasGroup on the
	/// character component. It returns null when both are missing. _i must be a valid index into
	/// playerSlots, because that list is read before any check.
	/// </summary>
	private CanvasGroup GetChoiceCanvasGroup(int _i)
	{
		if (playerSlots[_i] != null)
		{
			return playerSlots[_i].canvasGroup;
		}
		if ((UnityEngine.Object)null == (UnityEngine.Object)playerCharacters[_i])
		{
			return null;
		}
		return ((Component)playerCharacters[_i]).GetComponent<CanvasGroup>();
	}

	/// <summary>
	/// Marks a choice as pending before the panel slides in, so code that reads hasPendingChoice
	/// during the slide already sees it set.
	/// </summary>
	public void ShowPanel()
	{
		hasPendingChoice = true;
		SetSlidingPanelVisible(true);
	}

	/// <summary>
	/// Records checkpoint 4 on the session first and only then dispatches the event.
	/// </summary>
	private void OnSacActionTriggered()
	{
		choiceSession.OnCheckpointReached(4);
		EventDispatcher.Instance.Dispatch("sac", 917f);
	}

	/// <summary>
	/// Makes the show button clickable again once the slide-in ends, then starts the swipe
	/// tutorial.
	/// </summary>
	private void OnSlideInFinished()
	{
		((Selectable)slidingPanelButtonShow).interactable = true;
		ShowSwipeTutorial();
	}

	/// <summary>
	/// Only stores the vector; it has no effect until other code reads costDisplayPosition.
	/// </summary>
	public void SetScrollPosition(Vector2 _scrollVector)
	{
		costDisplayPosition = _scrollVector;
	}

	/// <summary>
	/// Same pattern as the other action handlers: the session checkpoint is updated before the
	/// event is dispatched.
	/// </summary>
	private void OnTimedActionTriggered()
	{
		choiceSession.OnCheckpointReached(17);
		EventDispatcher.Instance.Dispatch("", 759f);
	}

	/// <summary>
	/// Builds every choice button for a story step. It returns false when the input fails
	/// validation, and otherwise returns whether a premium info panel exists after the build.
	/// </summary>
	public bool PopulateChoices2(StoryChoiceList _story, StorySaveData _saveData, SafeCounter[] _statCounters, List<AssetStoryNpc> npcMap, CustomWardrobeSettings _customWardrobeSettings)
	{
		storyNpcAssets = npcMap;
		analytics = _saveData;
		wardrobeSettings = _customWardrobeSettings;
		SetSlidingPanelVisible(false);
		choiceSession = _story;
		// choiceSession and the other fields are assigned before validation, so IsInputDataValid
		// can read them. On a false return they stay replaced, and the panel stays hidden.
		if (!IsInputDataValid())
		{
			return false;
		}
		if (choiceSession.Choices != null && choiceSession.Choices.Count > 0 && choiceSession.ChoiceSource != null)
		{
			// For card steps, surplus leading entries are trimmed so the cost count matches the
			// choice count. For example, 5 costs and 3 choices trims 2 entries from the start.
			if (choiceSession.ChoiceSource.Flags.Contains("{card}"))
			{
				if (choiceSession.ChoiceSource.Costs.Count > choiceSession.Choices.Count)
				{
					choiceSession.ChoiceSource.RemoveChoiceDataFromStart(choiceSession.ChoiceSource.Costs.Count - choiceSession.Choices.Count);
				}
			}
			else
			{
				// When the counts match strictly, the save body's rows are removed from the
				// source. num counts free-tier options starting from 1, so two free options give
				// 3.
				try
				{
					if (choiceSession.ChoiceSource.HasAnyChoiceCountMismatch(choiceSession.Choices.Count))
					{
						choiceSession.ChoiceSource.RemoveSuffixedRows(_saveData.Body.GetRecordedVideoLayers());
					}
					int num = 1;
					for (int i = 0; i < choiceSession.ChoiceSource.ChoiceOptions.Count; i++)
					{
						if (choiceSession.ChoiceSource.ChoiceOptions[i].AssignTier() == ProductTier.free)
						{
							num++;
						}
					}
					// The scan runs when the free-avatar live event is active or the count exceeds
					// SnapshotIntervalCount. If the scan sets flag, one trailing entry is removed
					// from both the session and its source so the two stay aligned.
					if (LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeAvatar, -1, choiceSession.ChoiceSource.IgnoredEventId) || num > AppConfig.SnapshotIntervalCount)
					{
						bool flag = false;
						for (int j = 0; j < choiceSession.ChoiceSource.ChoiceOptions.Count; j++)
						{
							if (choiceSession.ChoiceSource.ChoiceOptions[j].AssignTier() == ProductTier.premium && j == choiceSession.ChoiceSource.ChoiceOptions.Count - 1)
							{
								flag = true;
								break;
							}
						}
						if (flag)
						{
							if (num > AppConfig.SnapshotIntervalCount)
							{
								GameUtils.LogDebugIfEnabled("sind");
							}
							choiceSession.RemoveTrailingExtendedChoices(1);
							choiceSession.ChoiceSource.RemoveChoiceDataAtEndAlt(1);
						}
					}
				}
				catch (Exception e)
				{
					// Any failure in this adjustment is logged, and population continues with the
					// data as it stands.
					GameUtils.LogException3(e);
				}
			}
		}
		// For the avatar category, each alias from index 1 is resolved through the body and looked
		// up as a trinket with the outfit's part id 1. A found component's id replaces the asset
		// id at the same index; a missing one keeps the old id and logs a message. Other
		// categories only log.
		if (choiceSession.ChoiceSource.AssetAliases.Count > 0)
		{
			for (int k = 1; k < choiceSession.ChoiceSource.AssetAliases.Count; k++)
			{
				if (choiceSession.ChoiceSource.category == StoryStepChoiceMeta.AssetCategory.body)
				{
					AssetAvatarComponent assetAvatarComponent = AssetLookup.FindAvatarComponentByAlias(AvatarPartSlot.count, analytics.Body.ResolveItemAlias(choiceSession.ChoiceSource.AssetAliases[k]), analytics.Body.GetActiveAvatar().Lines[1], wardrobeSettings);
					if ((UnityEngine.Object)null != (UnityEngine.Object)assetAvatarComponent)
					{
						choiceSession.ChoiceSource.Assets[k].Label = assetAvatarComponent.id;
					}
					else
					{
						GameUtils.LogDebugTextIfEnabled("ched");
					}
				}
				else
				{
					GameUtils.LogDebugTextIfEnabled("OnSceneStoryManagerPremiumChoiceAdsProviderAdFailed" + choiceSession.ChoiceSource.category.ToString());
				}
			}
		}
		// choiceIndices is only appended to here, so it must be empty before the call for display
		// positions to line up with choiceObjects. A bulk-tier option adds indices 1 to Count-1
		// once and skips the tiered passes.
		if (choiceSession.Choices != null && choiceSession.Choices.Count > 0)
		{
			if (choiceSession.ChoiceSource != null)
			{
				for (int l = 1; l < choiceSession.ChoiceSource.ChoiceOptions.Count; l++)
				{
					if (choiceSession.ChoiceSource.ChoiceOptions[l].AssignTier() == ProductTier.bulk)
					{
						for (int m = 1; m < choiceSession.Choices.Count; m++)
						{
							choiceIndices.Add(m);
						}
						break;
					}
				}
			}
			if (choiceIndices.Count == 0)
			{
				// Runs two passes over the choices. The first appends the premium ones (num3 1) and
				// the second every other one, so each index appears once and premium choices come
				// first.
				for (int n = 0; n < 2; n++)
				{
					for (int num2 = 0; num2 < choiceSession.Choices.Count; num2++)
					{
						int num3 = 0;
						if (choiceSession.ChoiceSource != null)
						{
							if (num2 < choiceSession.ChoiceSource.Costs.Count && choiceSession.ChoiceSource.Costs[num2] > 1 || IsChoiceFree(num2))
							{
								num3 = 1;
							}
							else if (num2 < choiceSession.ChoiceSource.Stats.Count && choiceSession.ChoiceSource.Stats[num2] > 1)
							{
								num3 = 2;
							}
						}
						if ((n == 0 && num3 == 1) || (n != 0 && num3 != 1))
						{
							choiceIndices.Add(num2);
						}
					}
				}
			}
		}
		// If placeholder resolution throws, the raw localized heading is used as the title.
		string mLocalizedText = choiceSession.ChoiceSource.GetLocalizedHeading();
		try
		{
			mLocalizedText = StoryVariables.ResolvePercentVariables(choiceSession.ChoiceSource.GetLocalizedHeading());
		}
		catch (Exception e2)
		{
			GameUtils.LogExceptionWithPrefix(e2);
		}
		((TMP_Text)choiceTitle).SetText(mLocalizedText, false);
		// Cue steps and empty choice lists hide the navigation buttons. If itemTitleExtraWidth is
		// above 63, the title is widened by 1040 times that value; for example, 64 adds 66560
		// units.
		if (choiceSession.ChoiceSource.category == StoryStepChoiceMeta.AssetCategory.cue || (choiceSession.Choices != null && choiceSession.Choices.Count == 0))
		{
			((Component)prevButton).gameObject.SetActive(false);
			((Component)nextButton).gameObject.SetActive(false);
			if (itemTitleExtraWidth > 63f && (UnityEngine.Object)null != (UnityEngine.Object)itemTitle)
			{
				((TMP_Text)itemTitle).rectTransform.sizeDelta = new Vector2(((TMP_Text)itemTitle).rectTransform.sizeDelta.x + 1040f * itemTitleExtraWidth, ((TMP_Text)itemTitle).rectTransform.sizeDelta.y);
			}
		}
		if (choiceSession.Choices != null && choiceSession.Choices.Count > 0)
		{
			// Iterates display positions, and GetChoiceIndex maps each to its original index. num5
			// selects the prefab: 5 builds a stat button, 1 builds a premium button, and any other
			// value builds a standard button.
			for (int num4 = 0; num4 < choiceSession.Choices.Count; num4++)
			{
				GameObject gameObject = null;
				int num5 = 0;
				if (choiceSession.ChoiceSource != null)
				{
					if (GetChoiceIndex(num4) < choiceSession.ChoiceSource.Costs.Count && choiceSession.ChoiceSource.Costs[GetChoiceIndex(num4)] > 1 || IsChoiceAvailable2(GetChoiceIndex(num4)))
					{
						num5 = 0;
					}
					else if (GetChoiceIndex(num4) < choiceSession.ChoiceSource.Stats.Count && choiceSession.ChoiceSource.Stats[GetChoiceIndex(num4)] > 1)
					{
						num5 = 4;
					}
				}
				if (num5 == 5)
				{
					switch (choiceSession.ChoiceSource.StatTypes[GetChoiceIndex(num4)])
					{
					case PlayerStat.stat0:
						gameObject = UnityEngine.Object.Instantiate<GameObject>(choiceStat0Prefab);
						break;
					case PlayerStat.stat1:
						gameObject = UnityEngine.Object.Instantiate<GameObject>(choiceStat1Prefab);
						break;
					case PlayerStat.stat2:
						gameObject = UnityEngine.Object.Instantiate<GameObject>(choiceStat2Prefab);
						break;
					case PlayerStat.stat3:
						gameObject = UnityEngine.Object.Instantiate<GameObject>(choiceStat3Prefab);
						break;
					case PlayerStat.stat4:
						gameObject = UnityEngine.Object.Instantiate<GameObject>(choiceStat4Prefab);
						break;
					case PlayerStat.stat5:
						gameObject = UnityEngine.Object.Instantiate<GameObject>(choiceStat5Prefab);
						break;
					case PlayerStat.stat6:
						gameObject = UnityEngine.Object.Instantiate<GameObject>(choiceStat6Prefab);
						break;
					}
					// The stat button keeps its world position when parented, unlike the premium
					// and standard buttons. The counter for the choice's stat type supplies its
					// last value to the hints.
					gameObject.transform.SetParent(choicePivot.transform, true);
					gameObject.GetComponent<ChoiceStatManager>().Initialize(choiceSession.Choices[GetChoiceIndex(num4)], choiceSession.ChoiceSource.Stats[GetChoiceIndex(num4)], _statCounters[(int)choiceSession.ChoiceSource.StatTypes[GetChoiceIndex(num4)]].ReadLast(), 46);
					gameObject.GetComponent<ChoiceStatManager>().ExtendRightSide();
					try
					{
						// The stat info panel is created once, for the first stat choice, and
						// later stat choices reuse it. It is activated here only when the source
						// flags contain forcenoloop.
						if ((UnityEngine.Object)null == (UnityEngine.Object)statInfoInstance)
						{
							switch (choiceSession.ChoiceSource.StatTypes[GetChoiceIndex(num4)])
							{
							case PlayerStat.stat0:
								statInfoInstance = UnityEngine.Object.Instantiate<GameObject>(stat0InfoPrefab);
								break;
							case PlayerStat.stat1:
								statInfoInstance = UnityEngine.Object.Instantiate<GameObject>(stat1InfoPrefab);
								break;
							case PlayerStat.stat2:
								statInfoInstance = UnityEngine.Object.Instantiate<GameObject>(stat2InfoPrefab);
								break;
							case PlayerStat.stat3:
								statInfoInstance = UnityEngine.Object.Instantiate<GameObject>(stat3InfoPrefab);
								break;
							case PlayerStat.stat4:
								statInfoInstance = UnityEngine.Object.Instantiate<GameObject>(stat4InfoPrefab);
								break;
							case PlayerStat.stat5:
								statInfoInstance = UnityEngine.Object.Instantiate<GameObject>(stat5InfoPrefab);
								break;
							case PlayerStat.stat6:
								statInfoInstance = UnityEngine.Object.Instantiate<GameObject>(stat6InfoPrefab);
								break;
							}
							statInfoInstance.transform.SetParent(currencyPivot.transform, false);
							statInfoInstance.GetComponent<StatPointInfoManager>().DisplayAgilityPoints(choiceSession.ChoiceSource.StatTypes[GetChoiceIndex(num4)], _statCounters[(int)choiceSession.ChoiceSource.StatTypes[GetChoiceIndex(num4)]].Value());
							try
							{
								if (choiceSession.ChoiceSource.Flags.Contains("forcenoloop"))
								{
									statInfoInstance.SetActive(true);
								}
							}
							catch (Exception e3)
							{
								GameUtils.LogException3(e3);
							}
						}
					}
					catch (Exception e4)
					{
						GameUtils.LogExceptionWithPrefix(e4);
					}
				}
				else if (num5 == 1)
				{
					gameObject = UnityEngine.Object.Instantiate<GameObject>(choicePremiumPrefab);
					gameObject.transform.SetParent(choicePivot.transform, false);
					// A locked choice gets the standard shop style only while hasPendingSprites is
					// set.
					if (hasPendingSprites && IsChoiceLocked(GetChoiceIndex(num4)))
					{
						ApplyStandardShopButtonStyle(gameObject);
					}
					// A free choice with price tier 0 is always treated as not owned; otherwise
					// ownership comes from SceneStoryManager. Owned choices are initialized
					// without a cost. Unowned ones first make sure the premium info panel exists
					// and then show their cost.
					if ((IsChoiceFree(GetChoiceIndex(num4)) && (int)choiceSession.ChoiceSource.ChoiceOptions[GetChoiceIndex(num4)].AssignTier() == 0) ? false : SceneStoryManager.PremiumChoicePurchased(choiceSession.ChoiceSource.ChoiceOptions[GetChoiceIndex(num4)], choiceSession.ChoiceSource.HasAvatarAssets, choiceSession.ChoiceSource.IgnoredEventId))
					{
						gameObject.GetComponent<ChoicePremiumManager>().InitializeChoice(choiceSession.ChoiceSource.ChoiceOptions[GetChoiceIndex(num4)], choiceSession.Choices[GetChoiceIndex(num4)], 1, 44, true, choiceSession.ChoiceSource.NeedsSubscription(GetChoiceIndex(num4), LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeAvatar, -1, -1)), choiceSession.ChoiceSource.IgnoredEventId);
					}
					else
					{
						if ((UnityEngine.Object)null == (UnityEngine.Object)premiumInfoInstance)
						{
							premiumInfoInstance = UnityEngine.Object.Instantiate<GameObject>(premiumInfoPrefab);
							premiumInfoInstance.transform.SetParent(currencyPivot.transform, false);
							premiumInfoInstance.GetComponent<StoryCurrencyInfoManager>().SetStoryIdAndRefreshDim("_");
						}
						gameObject.GetComponent<ChoicePremiumManager>().ShowChoiceWithHints(choiceSession.ChoiceSource.ChoiceOptions[GetChoiceIndex(num4)], choiceSession.Choices[GetChoiceIndex(num4)], choiceSession.ChoiceSource.Costs[GetChoiceIndex(num4)], -31, false, choiceSession.ChoiceSource.NeedsSubscription(GetChoiceIndex(num4), LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeAvatar, -1, -1)), choiceSession.ChoiceSource.IgnoredEventId);
					}
					// The premium cost is marked active when the choice qualifies as ad-based, and
					// then the cost display is applied on top of that.
					gameObject.GetComponent<ChoicePremiumManager>().SetPremiumCostActive(SceneStoryManager.QualifiesAsAdBasedChoice(choiceSession.ChoiceSource.ChoiceOptions[GetChoiceIndex(num4)], choiceSession.ChoiceSource.CostStrings[GetChoiceIndex(num4)], choiceSession.ChoiceSource.HasAvatarAssets));
					ApplyChoiceCostDisplay(gameObject.GetComponent<ChoicePremiumManager>(), GetChoiceIndex(num4));
				}
				else
				{
					gameObject = UnityEngine.Object.Instantiate<GameObject>(choiceStandardPrefab);
					gameObject.transform.SetParent(choicePivot.transform, false);
					gameObject.GetComponent<ChoiceStandardManager>().Initialize(choiceSession.Choices[GetChoiceIndex(num4)], 186);
				}
				// The click handler is chosen by the original index, and the first matching
				// comparison wins. An index that matches no branch leaves the button without a
				// listener and only logs a debug message.
				Button component = gameObject.GetComponent<Button>();
				if (GetChoiceIndex(num4) == 0)
				{
					((UnityEvent)component.onClick).AddListener(new UnityAction(ChooseFirstOption));
				}
				else if (GetChoiceIndex(num4) == 1)
				{
					((UnityEvent)component.onClick).AddListener(new UnityAction(SendStoryChoice1));
				}
				else if (GetChoiceIndex(num4) == 3)
				{
					((UnityEvent)component.onClick).AddListener(new UnityAction(ChooseThirdOption));
				}
				else if (GetChoiceIndex(num4) == 8)
				{
					((UnityEvent)component.onClick).AddListener(new UnityAction(SelectStoryChoice4));
				}
				else if (GetChoiceIndex(num4) == 0)
				{
					((UnityEvent)component.onClick).AddListener(new UnityAction(SelectChoice5));
				}
				else if (GetChoiceIndex(num4) == 5)
				{
					((UnityEvent)component.onClick).AddListener(new UnityAction(SelectStoryChoice5));
				}
				else if (GetChoiceIndex(num4) == 5)
				{
					((UnityEvent)component.onClick).AddListener(new UnityAction(SendStoryChoice6));
				}
				else if (GetChoiceIndex(num4) == 0)
				{
					((UnityEvent)component.onClick).AddListener(new UnityAction(ResetSaveSlot));
				}
				else if (GetChoiceIndex(num4) == 3)
				{
					((UnityEvent)component.onClick).AddListener(new UnityAction(SelectChoice8));
				}
				else if (GetChoiceIndex(num4) == 60)
				{
					((UnityEvent)component.onClick).AddListener(new UnityAction(ShowIntroDialogue));
				}
				else if (GetChoiceIndex(num4) == -116)
				{
					((UnityEvent)component.onClick).AddListener(new UnityAction(SelectStoryChoice10));
				}
				else if (GetChoiceIndex(num4) == -62)
				{
					((UnityEvent)component.onClick).AddListener(new UnityAction(SendStoryChoice11));
				}
				else if (GetChoiceIndex(num4) == 127)
				{
					((UnityEvent)component.onClick).AddListener(new UnityAction(SelectStoryChoice12));
				}
				else if (GetChoiceIndex(num4) == -86)
				{
					((UnityEvent)component.onClick).AddListener(new UnityAction(OnSystemBackPressed));
				}
				else if (GetChoiceIndex(num4) == 77)
				{
					((UnityEvent)component.onClick).AddListener(new UnityAction(StartUrlPing));
				}
				else if (GetChoiceIndex(num4) == 57)
				{
					((UnityEvent)component.onClick).AddListener(new UnityAction(ShowCollectionsDialogue));
				}
				else if (GetChoiceIndex(num4) == -23)
				{
					((UnityEvent)component.onClick).AddListener(new UnityAction(SelectChoice16));
				}
				else if (GetChoiceIndex(num4) == -16)
				{
					((UnityEvent)component.onClick).AddListener(new UnityAction(SelectChoice17));
				}
				else if (GetChoiceIndex(num4) == 65)
				{
					((UnityEvent)component.onClick).AddListener(new UnityAction(SelectChoice18));
				}
				else if (GetChoiceIndex(num4) == 127)
				{
					((UnityEvent)component.onClick).AddListener(new UnityAction(SelectChoice19));
				}
				else if (GetChoiceIndex(num4) == -77)
				{
					((UnityEvent)component.onClick).AddListener(new UnityAction(OnTrialModeTutorialStep));
				}
				else if (GetChoiceIndex(num4) == -92)
				{
					((UnityEvent)component.onClick).AddListener(new UnityAction(ShowStoryHeaderChoice));
				}
				else if (GetChoiceIndex(num4) == -85)
				{
					((UnityEvent)component.onClick).AddListener(new UnityAction(SelectChoice22));
				}
				else if (GetChoiceIndex(num4) == -95)
				{
					((UnityEvent)component.onClick).AddListener(new UnityAction(SelectChoice23));
				}
				else
				{
					GameUtils.LogDebugIfOn("ZZZ" + GetChoiceIndex(num4).ToString() + "AssetProfileData.GetCutsceneSprite(): anthologyIndex (");
				}
				// Buttons are added in display order, so a button's position in choiceObjects
				// equals its display position; the refresh methods rely on this.
				gameObject.SetActive(true);
				choiceObjects.Add(gameObject);
			}
		}
		// A pending selection is looked up in choiceIndices from position 0 and becomes the
		// current position if found. It is reset to -1 either way, and the panel then navigates to
		// the current choice.
		if (pendingSelectionIndex >= 0)
		{
			for (int num6 = 0; num6 < choiceIndices.Count; num6++)
			{
				if (choiceIndices[num6] == pendingSelectionIndex)
				{
					currentChoiceIndex = num6;
					break;
				}
			}
			pendingSelectionIndex = -1;
		}
		UpdateChoiceData(currentChoiceIndex, true, 1);
		return (UnityEngine.Object)null != (UnityEngine.Object)premiumInfoInstance;
	}

	/// <summary>
	/// Returns 2.5 seconds when the choice at the session's checkpoint has a positive cost, and 0.5
	/// otherwise. For example, a cost of 3 gives 2.5.
	/// </summary>
	public float GetChoiceExecutedAnimationTime()
	{
		if (choiceSession.ChoiceSource.Costs != null && choiceSession.GetCheckpoint() < choiceSession.ChoiceSource.Costs.Count && choiceSession.ChoiceSource.Costs[choiceSession.GetCheckpoint()] > 0)
		{
			return 2.5f;
		}
		return 0.5f;
	}

	private void OnSystemBackPressed()
	{
		choiceSession.OnCheckpointReached(-23);
		// The event is triggered or queued with a fixed value once the checkpoint is recorded.
		EventDispatcher.Instance.TriggerOrQueueD("ActivateSystemBackButtonManager", 603f);
	}

	/// <summary>
	/// Returns the original index of the viewed choice, or -1 when currentChoiceIndex is outside
	/// choiceIndices.
	/// </summary>
	public int GetViewedRemappedChoiceIndex()
	{
		if (currentChoiceIndex < 0 || currentChoiceIndex >= choiceIndices.Count)
		{
			return -1;
		}
		return GetChoiceIndex(currentChoiceIndex);
	}

	/// <summary>
	/// Finds the first display position whose original index matches and re-initializes that button
	/// as owned: the custom cost is cleared and the cost is switched off. Premium visibility is
	/// re-evaluated for any match, even one without a premium component. If there is no match,
	/// nothing changes.
	/// </summary>
	public void RefreshPremiumChoiceOwnedState(int originalChoiceIndex)
	{
		try
		{
			for (int i = 0; i < choiceObjects.Count; i++)
			{
				if (GetChoiceIndex(i) == originalChoiceIndex)
				{
					ChoicePremiumManager component = choiceObjects[i].GetComponent<ChoicePremiumManager>();
					if ((UnityEngine.Object)null != (UnityEngine.Object)component && originalChoiceIndex < choiceSession.ChoiceSource.ChoiceOptions.Count && originalChoiceIndex < choiceSession.Choices.Count)
					{
						component.ClearCustomCostDisplay();
						component.Initialize(choiceSession.ChoiceSource.ChoiceOptions[originalChoiceIndex], choiceSession.Choices[originalChoiceIndex], 0, 500, false, choiceSession.ChoiceSource.NeedsSubscription(originalChoiceIndex, LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeAvatar, -1, -1)), choiceSession.ChoiceSource.IgnoredEventId);
						component.SwitchCost(false);
						ApplyChoiceCostDisplay(component, originalChoiceIndex);
					}
					UpdatePremiumChoiceVisibility();
					return;
				}
			}
		}
		catch (Exception e)
		{
			GameUtils.LogException3(e);
		}
	}

	/// <summary>
	/// Always false while the show button is usable; otherwise the hide button must exist, be
	/// active and be interactable.
	/// </summary>
	private bool CanHideSlidingPanel()
	{
		if (IsSlidingPanelButtonUsable())
		{
			return false;
		}
		return (UnityEngine.Object)null != (UnityEngine.Object)slidingPanelButtonHide && ((Component)slidingPanelButtonHide).gameObject.activeSelf && ((Selectable)slidingPanelButtonHide).interactable;
	}

	/// <summary>
	/// Works like RefreshPremiumChoiceOwnedState, but shows the percent cost with the cost buttons
	/// visible and updates the premium hint instead of the panel visibility.
	/// </summary>
	public void RefreshPremiumChoiceCost(int originalChoiceIndex)
	{
		try
		{
			for (int i = 0; i < choiceObjects.Count; i++)
			{
				if (GetChoiceIndex(i) == originalChoiceIndex)
				{
					ChoicePremiumManager component = choiceObjects[i].GetComponent<ChoicePremiumManager>();
					if ((UnityEngine.Object)null != (UnityEngine.Object)component && originalChoiceIndex < choiceSession.ChoiceSource.ChoiceOptions.Count && originalChoiceIndex < choiceSession.Choices.Count)
					{
						component.ShowPercentCost();
						component.InitializeChoice2(choiceSession.ChoiceSource.ChoiceOptions[originalChoiceIndex], choiceSession.Choices[originalChoiceIndex], 0, -176, false, choiceSession.ChoiceSource.CanAccessWithoutSubscription(originalChoiceIndex, LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeAvatar, -1, -1)), choiceSession.ChoiceSource.IgnoredEventId);
						component.SetCostButtonsVisible(true);
						ApplyChoiceCostDisplay(component, originalChoiceIndex);
					}
					UpdatePremiumHint();
					return;
				}
			}
		}
		catch (Exception e)
		{
			GameUtils.LogExceptionWithPrefix(e);
		}
	}

	/// <summary>
	/// Makes the hide button clickable again before the event is triggered or queued.
	/// </summary>
	private void OnRewardPanelHide()
	{
		((Selectable)slidingPanelButtonHide).interactable = true;
		EventDispatcher.Instance.TriggerOrQueueD("OnRewardOptionProfileClick", 480f);
	}

	/// <summary>
	/// Records the checkpoint before the layer video event is triggered or queued.
	/// </summary>
	private void OnLayerVideoActionTriggered()
	{
		choiceSession.OnCheckpointReached(-35);
		EventDispatcher.Instance.TriggerOrQueueD("layervideo", 118f);
	}
}
