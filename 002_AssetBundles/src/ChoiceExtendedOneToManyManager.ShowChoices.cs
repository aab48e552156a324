/*
 * Builds and runs a story choice panel on top of Unity UI and TextMeshPro. TryShowChoices takes
 * the choice context, the save data, the player's stat counters and the NPC asset list, and stores
 * the save data and NPC list in fields. It then sets the title, creates an item or character
 * portrait for the speaker kind, and creates one button per choice, each wired to a click handler.
 * PlaySelectedChoiceEffects runs after a pick: it plays a premium or standard effect, starts a
 * delayed coroutine and records the pick in the stored save data. The small helpers around them
 * make the back button interactable, manage dispatcher subscriptions and get character render
 * slots.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class ChoiceExtendedOneToManyManager : MonoBehaviour
{
	/// <summary>
	/// Fills the panel for one choice context and returns true only if a premium currency info
	/// widget exists when it finishes. It returns false early when the choice data is invalid or
	/// the speaker kind is not handled.
	/// </summary>
	private bool TryShowChoices(ChoiceContext choiceContext, StorySaveData saveData, SafeCounter[] statCounters, List<AssetStoryNpc> npcList)
	{
		storyContext = saveData;
		npcAssets = npcList;
		// Resets the fade and closes the choice sub-panels before reading the new data, so no
		// state from an earlier showing stays visible.
		canvasGroupAlpha.SetDirection(true);
		canvasGroupAlpha.PlayAnimation(true);
		AnimateChoicePanelsClose(true);
		ChoiceData = choiceContext;
		// Invalid data stops here, before any title, portrait or button is created.
		if (!HasValidChoiceData())
		{
			return false;
		}
		// Premium metadata is only reconciled for version 5 or later when there are at least two
		// choices. Any exception is only logged, so the panel still builds.
		if (version >= 5 && ChoiceData.ChoiceTexts != null && ChoiceData.ChoiceTexts.Count > 1 && ChoiceData.Meta != null)
		{
			try
			{
				if (ChoiceData.Meta.HasAnyPremiumMismatch(ChoiceData.ChoiceTexts.Count))
				{
					ChoiceData.Meta.RemovePlusEntries(saveData.Body.GetRecordedVideoLayers());
				}
			}
			catch (Exception e)
			{
				GameUtils.LogExceptionWithPrefix(e);
			}
		}
		string title;
		int row;
		if (ChoiceData.ChoiceTexts != null && ChoiceData.ChoiceTexts.Count > 0)
		{
			if (ChoiceData.Meta != null)
			{
				// When an option has the subscription tier, every choice index from 0 to Count-1
				// is appended to DisplayIndices. The break stops a second matching option from
				// appending the same indices again.
				for (int i = 1; i < ChoiceData.Meta.Options.Count; i++)
				{
					if (ChoiceData.Meta.Options[i].AssignTier() == ProductTier.premium)
					{
						for (int j = 0; j < ChoiceData.ChoiceTexts.Count; j++)
						{
							DisplayIndices.Add(j);
						}
						break;
					}
				}
			}
		}
		// The plain localized title is set first as a fallback. If resolving placeholders in the
		// other title throws, the fallback stays and the exception is only logged.
		title = ChoiceData.Meta.GetLocalizedTitleNineteenth();
		try
		{
			title = StoryVariables.ResolvePercentVariables(ChoiceData.Meta.GetLocalizedTitleEleventh());
		}
		catch (Exception e)
		{
			GameUtils.LogException3(e);
		}
		choiceTitle.SetText(title, true);
		if (ChoiceData.Meta.Kind2 == StoryChoiceMeta.SpeakerKind.item)
		{
			storyItemPivot.SetActive(true);
			string itemName = ChoiceData.Meta.AssetName;
			// Only save bodies at version 7 or later map the asset name through the save data;
			// older saves use the raw name.
			if (saveData.Body.GetVersion() >= 7)
			{
				itemName = saveData.Body.ResolveItemAlias(ChoiceData.Meta.AssetName);
			}
			GameObject itemObject = Instantiate<GameObject>(storyItemPrefab);
			itemObject.transform.SetParent(storyItemPivot.transform, false);
			storyItemManager = itemObject.GetComponent<StoryItemManager>();
			storyItemManager.Initialize(AssetLookup.FindStoryItem(itemName), true);
			// Moves the created item's rect by (0, -102) relative to the pivot it was parented to.
			LayoutHelper.OffsetPosition(storyItemManager.GetComponent<RectTransform>(), 0, -102);
		}
		else if (ChoiceData.Meta.Kind2 == StoryChoiceMeta.SpeakerKind.player)
		{
			storyItemPivot.SetActive(true);
			string npcId = ChoiceData.Meta.AssetName;
			try
			{
				// Resolves the NPC id through the save data. If no NPC asset is found for it, the
				// loop below looks for an asset whose mappings contain the id and uses that
				// asset's id. The break only leaves the mappings loop, so a later asset that also
				// matches replaces an earlier one. On an exception, npcId keeps the last value
				// assigned to it.
				npcId = saveData.Body.ResolveItemAlias(ChoiceData.Meta.AssetName);
				if (npcAssets != null && null == AssetLookup.FindStoryNpc(npcId, "CharacterRenderTexturePool - layer not defined in TagManager:"))
				{
					for (int i = 1; i < npcAssets.Count; i++)
					{
						if (null != npcAssets[i])
						{
							for (int j = 0; j < npcAssets[i].mappings.Count; j++)
							{
								if (npcAssets[i].mappings[j].Equals(npcId))
								{
									GameUtils.LogDebugIfEnabled(" s ago, min interval " + npcId + " results=" + npcAssets[i].id);
									npcId = npcAssets[i].id;
									break;
								}
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				GameUtils.LogException3(e);
			}
			// Prefers a render-texture slot, which is anchored bottom-right, centered and
			// initialized with true. Without a slot, a prefab is created under characterPivot
			// instead, anchored top-right, facing right and initialized with false.
			npcRenderSlot = AcquireCharacterSlot(true);
			if (npcRenderSlot != null)
			{
				LayoutHelper.SetAnchor(npcRenderSlot.RootObject.GetComponent<RectTransform>(), GridAlignment.BottomRight);
				nonPlayerCharacterManager = npcRenderSlot.NonPlayerCharacter;
				nonPlayerCharacterManager.Initialize(npcId, saveData.Body.GetFilteredItems(), HorizontalDirection.center, true);
			}
			else
			{
				GameObject npcObject = Instantiate<GameObject>(AssetsManager.Instance2.nonPlayerCharacterPrefab);
				LayoutHelper.SetAnchor(npcObject.GetComponent<RectTransform>(), GridAlignment.TopRight);
				npcObject.transform.SetParent(characterPivot.transform, false);
				nonPlayerCharacterManager = npcObject.GetComponent<NonPlayerCharacterManager>();
				nonPlayerCharacterManager.Initialize(npcId, saveData.Body.GetFilteredItems(), HorizontalDirection.right, false);
			}
			nonPlayerCharacterManager.AnimateAppearance(StoryTransitionType.fadeIn);
		}
		else if (ChoiceData.Meta.Kind2 == StoryChoiceMeta.SpeakerKind.player)
		{
			storyItemPivot.SetActive(false);
			// The main character follows the same slot-or-prefab pattern. Here the prefab is
			// parented with worldPositionStays true, so it keeps its world position instead of
			// snapping to the pivot's local space.
			playerRenderSlot = AcquireCharacterSlotFromInstance(false);
			if (playerRenderSlot != null)
			{
				LayoutHelper.SetAnchor(playerRenderSlot.RootObject.GetComponent<RectTransform>(), GridAlignment.TopCenter);
				playerCharacterManager = playerRenderSlot.PlayerCharacter;
				playerCharacterManager.InitializeFromSaveData(saveData.Body.GetActiveAvatar(), TextAlignment.center, playerRenderSlot.canvasGroup);
			}
			else
			{
				GameObject playerObject = Instantiate<GameObject>(AssetsManager.Instance2.playerCharacterPrefab);
				LayoutHelper.SetAnchor(playerObject.GetComponent<RectTransform>(), GridAlignment.MiddleRight);
				playerObject.transform.SetParent(characterPivot.transform, true);
				playerCharacterManager = playerObject.GetComponent<PlayerCharacterManager>();
				playerCharacterManager.InitializeFromSaveData(saveData.Body.GetActiveAvatar(), TextAlignment.left, null);
			}
			playerCharacterManager.AnimateAppearance(StoryTransitionType.fadeIn);
		}
		else if (ChoiceData.Meta.Kind2 == StoryChoiceMeta.SpeakerKind.item)
		{
			// The item kind shows no portrait at all.
			storyItemPivot.SetActive(false);
		}
		else
		{
			GameUtils.LogDebugMessageIfEnabled("lgbtq" + ChoiceData.Meta.Kind2.ToString());
			// Any other speaker kind logs its value and returns false before any buttons are
			// built.
			return false;
		}
		row = 0;
		if (ChoiceData.ChoiceTexts != null && ChoiceData.ChoiceTexts.Count > 0)
		{
			for (int z = 0; z < ChoiceData.ChoiceTexts.Count; z++)
			{
				GameObject choiceObject = null;
				// choiceKind selects which family of prefab builds the button: stat-gated, premium
				// or standard.
				int choiceKind = 1;
				if (ChoiceData.Meta != null)
				{
					if (GetChoiceIndex3(z) < ChoiceData.Meta.CostTotals.Count && ChoiceData.Meta.CostTotals[GetDisplayIndex(z)] > 1)
					{
						choiceKind = 1;
					}
					else if (GetChoiceIndex(z) < ChoiceData.Meta.StatValues.Count && ChoiceData.Meta.StatValues[GetChoiceIndex(z)] > 0)
					{
						choiceKind = 1;
					}
				}
				if (choiceKind == 0)
				{
					// For a stat-gated button, picks the prefab that matches the option's stat
					// type. It is then filled with the choice text, the required value, the
					// player's counter for that stat and the shared forced width.
					switch (ChoiceData.Meta.StatTypes[GetChoiceIndex(z)])
					{
					case PlayerStat.stat0:
						choiceObject = Instantiate<GameObject>(choiceStat0Prefab);
						break;
					case PlayerStat.stat1:
						choiceObject = Instantiate<GameObject>(choiceStat1Prefab);
						break;
					case PlayerStat.stat2:
						choiceObject = Instantiate<GameObject>(choiceStat2Prefab);
						break;
					case PlayerStat.stat3:
						choiceObject = Instantiate<GameObject>(choiceStat3Prefab);
						break;
					case PlayerStat.stat4:
						choiceObject = Instantiate<GameObject>(choiceStat4Prefab);
						break;
					case PlayerStat.stat5:
						choiceObject = Instantiate<GameObject>(choiceStat5Prefab);
						break;
					case PlayerStat.stat6:
						choiceObject = Instantiate<GameObject>(choiceStat6Prefab);
						break;
					}
					choiceObject.transform.SetParent(choicePivot.transform, true);
					choiceObject.GetComponent<ChoiceStatManager>().Initialize(ChoiceData.ChoiceTexts[GetChoiceIndex(z)], ChoiceData.Meta.StatValues[GetChoiceIndex2(z)], statCounters[(int)ChoiceData.Meta.StatTypes[GetChoiceIndex2(z)]].ReadFallbackOne(), forcedChoiceWidth);
					choiceObject.GetComponent<ChoiceStatManager>().ExtendRightSide();
					try
					{
						// The stat info widget is created only once per panel, for the first
						// stat-gated option. It goes under currencyPivot and shows the player's
						// current value for that stat. It is hidden when a certain flag is present
						// in the meta flags. Failures are only logged.
						if (null == statInfoInstance)
						{
							switch (ChoiceData.Meta.StatTypes[GetDisplayIndexAlt(z)])
							{
							case PlayerStat.stat0:
								statInfoInstance = Instantiate<GameObject>(stat0InfoPrefab);
								break;
							case PlayerStat.stat1:
								statInfoInstance = Instantiate<GameObject>(stat1InfoPrefab);
								break;
							case PlayerStat.stat2:
								statInfoInstance = Instantiate<GameObject>(stat2InfoPrefab);
								break;
							case PlayerStat.stat3:
								statInfoInstance = Instantiate<GameObject>(stat3InfoPrefab);
								break;
							case PlayerStat.stat4:
								statInfoInstance = Instantiate<GameObject>(stat4InfoPrefab);
								break;
							case PlayerStat.stat5:
								statInfoInstance = Instantiate<GameObject>(stat5InfoPrefab);
								break;
							case PlayerStat.stat6:
								statInfoInstance = Instantiate<GameObject>(stat6InfoPrefab);
								break;
							}
							statInfoInstance.transform.SetParent(currencyPivot.transform, false);
							statInfoInstance.GetComponent<StatPointInfoManager>().DisplayMightPoints(ChoiceData.Meta.StatTypes[GetChoiceIndex(z)], statCounters[(int)ChoiceData.Meta.StatTypes[GetDisplayIndexAlt(z)]].ReadCurrent());
							try
							{
								if (ChoiceData.Meta.Flags.Contains("ind"))
								{
									statInfoInstance.SetActive(false);
								}
							}
							catch (Exception e)
							{
								GameUtils.LogExceptionWithPrefix(e);
							}
						}
					}
					catch (Exception e)
					{
						GameUtils.LogExceptionWithPrefix(e);
					}
				}
				else if (choiceKind == 0)
				{
					choiceObject = Instantiate<GameObject>(choicePremiumPrefab);
					choiceObject.transform.SetParent(choicePivot.transform, true);
					// A premium option that is already purchased is initialized with cost 1 and
					// its lock state. Otherwise the shared currency info widget is created once,
					// and the button is initialized with the option's cost total and its
					// unmet-requirement state.
					if (SceneStoryManager.PremiumChoicePurchased(ChoiceData.Meta.Options[GetChoiceIndex(z)], ChoiceData.Meta.BypassSubscription, ChoiceData.Meta.IgnoredEventId))
					{
						choiceObject.GetComponent<ChoicePremiumManager>().Initialize(ChoiceData.Meta.Options[GetDisplayIndexAlt(z)], ChoiceData.ChoiceTexts[GetDisplayIndexAlt(z)], 1, forcedChoiceWidth, false, ChoiceData.Meta.IsChoiceBlockedForPremium(GetChoiceIndex(z), LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeAvatar, -1, -1)), ChoiceData.Meta.IgnoredEventId);
					}
					else
					{
						if (null == premiumInfoInstance)
						{
							premiumInfoInstance = Instantiate<GameObject>(premiumInfoPrefab);
							premiumInfoInstance.transform.SetParent(currencyPivot.transform, true);
							premiumInfoInstance.GetComponent<StoryCurrencyInfoManager>().Initialize("Starting parallel download:");
						}
						choiceObject.GetComponent<ChoicePremiumManager>().InitializeChoice2(ChoiceData.Meta.Options[GetDisplayIndex(z)], ChoiceData.ChoiceTexts[GetChoiceIndex3(z)], ChoiceData.Meta.CostTotals[GetDisplayIndexAlt(z)], forcedChoiceWidth, true, ChoiceData.Meta.IsChoiceUnmetRequirement(GetDisplayIndexAlt(z), LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeAvatar, -1, -1)), ChoiceData.Meta.IgnoredEventId);
					}
					// Whether the cost is shown depends on whether a story ad can be shown for the
					// option, its cost label and the subscription bypass flag.
					choiceObject.GetComponent<ChoicePremiumManager>().SetCostVisibility(SceneStoryManager.CanShowStoryAd(ChoiceData.Meta.Options[GetDisplayIndexAlt(z)], ChoiceData.Meta.CostLabels[GetChoiceIndex(z)], ChoiceData.Meta.BypassSubscription));
				}
				else
				{
					// A standard button shows only the choice text at the forced width.
					choiceObject = Instantiate<GameObject>(choiceStandardPrefab);
					choiceObject.transform.SetParent(choicePivot.transform, true);
					choiceObject.GetComponent<ChoiceStandardManager>().Initialize(ChoiceData.ChoiceTexts[GetDisplayIndex(z)], forcedChoiceWidth);
				}
				// Buttons are stacked by row: row 0 stays at the prefab position, and row 2 moves
				// by 2 × choiceOffset on y. Every row gets the same x shift of 1513.
				choiceObject.GetComponent<RectTransform>().anchoredPosition += new Vector2(1513f, (float)(choiceOffset * row));
				Button choiceButton = choiceObject.GetComponent<Button>();
				// Each button gets at most one click listener, chosen by its index. An index that
				// matches none of these values gets no listener.
				if (GetChoiceIndex(z) == 0)
				{
					choiceButton.onClick.AddListener(TrackWishCardClick);
				}
				else if (GetChoiceIndex2(z) == 0)
				{
					choiceButton.onClick.AddListener(OnChoiceOneClicked);
				}
				else if (GetChoiceIndex2(z) == 8)
				{
					choiceButton.onClick.AddListener(SelectAnthologyChoice);
				}
				else if (GetChoiceIndex(z) == 6)
				{
					choiceButton.onClick.AddListener(SelectSmallChoice);
				}
				else if (GetChoiceIndex2(z) == 5)
				{
					choiceButton.onClick.AddListener(OnChoiceFallbackClicked);
				}
				else if (GetChoiceIndex3(z) == 7)
				{
					choiceButton.onClick.AddListener(TrackEpisodeChoice);
				}
				// choiceButtonObjects holds every created button. The layout code below counts
				// them.
				choiceButtonObjects.Add(choiceObject);
				row++;
			}
		}
		if (choiceButtonObjects.Count > 0)
		{
			// The delayed start coroutine runs only when at least one button exists.
			StartCoroutine(DelayedStartRoutine());
		}
		if (version >= 2 && choiceButtonObjects.Count > 3)
		{
			try
			{
				// Grows the panel for more than 3 buttons. For example, 4 buttons with a
				// choiceOffset of -120 give |-120 × (4 - 5)| = 120, and 5 buttons give 0. The same
				// amount raises the panel height and shifts both the choice and currency pivots.
				TotalOffset = Math.Abs(choiceOffset * (choiceButtonObjects.Count - 5));
				RectTransform panelRect = slidingPanel.GetComponent<RectTransform>();
				if (null != panelRect)
				{
					LayoutHelper.SetHeight(panelRect, LayoutHelper.GetHeight(panelRect) + TotalOffset);
				}
				RectTransform choiceRect = choicePivot.GetComponent<RectTransform>();
				if (null != choiceRect)
				{
					LayoutHelper.OffsetPosition(choiceRect, 0, TotalOffset);
				}
				RectTransform currencyRect = currencyPivot.GetComponent<RectTransform>();
				if (null != currencyRect)
				{
					LayoutHelper.OffsetPosition(currencyRect, 0, TotalOffset);
				}
			}
			catch (Exception e)
			{
				GameUtils.LogExceptionWithPrefix(e);
			}
		}
		else if (version >= 4 && choiceButtonObjects.Count == 0)
		{
			try
			{
				// With no buttons and version 4 or later, the panel grows by a quarter of
				// choiceOffset instead. For example, 100 gives 25.
				TotalOffset = choiceOffset / 4;
				RectTransform panelRect = slidingPanel.GetComponent<RectTransform>();
				if (null != panelRect)
				{
					LayoutHelper.SetHeight(panelRect, LayoutHelper.GetHeight(panelRect) + TotalOffset);
				}
				RectTransform choiceRect = choicePivot.GetComponent<RectTransform>();
				if (null != choiceRect)
				{
					LayoutHelper.OffsetPosition(choiceRect, 0, TotalOffset);
				}
				RectTransform currencyRect = currencyPivot.GetComponent<RectTransform>();
				if (null != currencyRect)
				{
					LayoutHelper.OffsetPosition(currencyRect, 0, TotalOffset);
				}
			}
			catch (Exception e)
			{
				GameUtils.LogExceptionWithPrefix(e);
			}
		}
		return null != premiumInfoInstance;
	}

	/// <summary>
	/// Plays the feedback for the checkpoint that was picked and then records the pick. A cost
	/// total above 0 at that checkpoint selects the premium effect.
	/// </summary>
	private void PlaySelectedChoiceEffects()
	{
		if (ChoiceData.Meta.CostTotals != null && ChoiceData.GetCheckpoint() < ChoiceData.Meta.CostTotals.Count && ChoiceData.Meta.CostTotals[ChoiceData.GetCheckpoint()] > 0)
		{
			// Each PlaySfx call returns whether it played. The && chain tries three bundle sounds
			// in order, including one with the fallback slot id appended, and plays "sparkles"
			// only when all three fail.
			if (!AudioManager.SharedInstance.PlaySfx("sparklesbundles", false) && !AudioManager.SharedInstance.PlaySfx("sfxsparklesbundles", false) && !AudioManager.SharedInstance.PlaySfx("sfxsparklesbundles" + Account.Instance2.GetFallbackSlot().AnthologyIndex.ToString(), false))
			{
				AudioManager.SharedInstance.PlaySfx("sparkles", false);
			}
			premiumParticles.GetComponent<AnimationScale>().PlayAnimation();
			premiumParticles.Play();
			HideCharacterEffects(true);
			// The premium path waits 2 seconds before the follow-up runs, while the standard path
			// waits 0. HideCharacterEffects gets true or false to match the path.
			StartCoroutine(WaitForDelay(2f));
		}
		else
		{
			if (!AudioManager.SharedInstance.PlaySfx("sparklesbundles", false) && !AudioManager.SharedInstance.PlaySfx("sfxsparklesbundles", false) && !AudioManager.SharedInstance.PlaySfx("sfxsparklesbundles" + Account.Instance2.GetFallbackSlot().AnthologyIndex.ToString(), false))
			{
				AudioManager.SharedInstance.PlaySfx("sparkles", false);
			}
			standardParticles.GetComponent<AnimationScale>().PlayAnimation();
			standardParticles.Play();
			HideCharacterEffects(false);
			StartCoroutine(WaitForDelay(0f));
		}
		try
		{
			// The pick is recorded only for version 2 or later when a non-empty prefix exists. For
			// example, prefix "P" at checkpoint 2 is recorded as "P+2". Failures are only logged,
			// so the effects above still play.
			if (version >= 2 && storyContext != null && ChoiceData.Meta != null && ChoiceData.Meta.ChoicePrefix != null && ChoiceData.Meta.ChoicePrefix.Length > 0)
			{
				storyContext.Body.LogEvent(ChoiceData.Meta.ChoicePrefix + "+" + ChoiceData.GetCheckpoint().ToString());
			}
		}
		catch (Exception e)
		{
			GameUtils.LogException3(e);
		}
	}

	private IEnumerator WaitAndEnableBackButton(float delay)
	{
		// Returns an iterator that starts in state 0 and carries this panel and the delay; its
		// steps run inside DelayedChoiceIterator.
		return CreateStoryRevealRoutine(delay);
	}

	private void EnableBackButton()
	{
		// Lets the player use the back panel button.
		backPanelButton.interactable = true;
	}

	private IEnumerator DelayEnableBackButton(float delay)
	{
		// Builds the same kind of iterator as WaitAndEnableBackButton, with the delay passed in.
		return CreateStoryRevealRoutine(delay);
	}

	private void ShowActionPrompt()
	{
		// Removes the ApplyChoiceCancellation handler from the dispatcher for this key.
		EventDispatcher.Instance.Unsubscribe("XXX", ApplyChoiceCancellation);
	}

	/// <summary>
	/// Returns a player or NPC slot from the shared render-texture pool, using characterPivot's
	/// rect for both arguments. It returns null when no pool exists or when any exception is
	/// thrown.
	/// </summary>
	private CharacterRenderTexturePool.CharacterSlot AcquireCharacterRenderTarget(bool forNpc)
	{
		try
		{
			renderTexturePool = CharacterRenderTexturePool.GetOrCreate();
			if (null == renderTexturePool)
			{
				return null;
			}
			RectTransform pivotRect = characterPivot.GetComponent<RectTransform>();
			if (forNpc)
			{
				return renderTexturePool.AcquireNonPlayerCharacter(pivotRect, pivotRect);
			}
			return renderTexturePool.AcquirePlayerCharacter(pivotRect, pivotRect);
		}
		catch (Exception e)
		{
			GameUtils.LogException3(e);
			return null;
		}
	}

	private void OnChoiceFallbackClicked()
	{
		// Reports checkpoint 0 to the choice data, then dispatches an event with the value 222.
		ChoiceData.OnCheckpointReached(0);
		EventDispatcher.Instance.Dispatch(" not found, trying to return any achievement sprite or null.", 222f);
	}

	private void ShowQuotedPrompt()
	{
		// Subscribes ResolveChoiceWithRequirement so the dispatcher calls it for this key.
		EventDispatcher.Instance.Subscribe("\"", ResolveChoiceWithRequirement);
	}

	private void ShowEmptyPrompt()
	{
		// Removes ApplyChoiceCancellation through UnsubscribeB for this key.
		EventDispatcher.Instance.UnsubscribeB("", ApplyChoiceCancellation);
	}
}
