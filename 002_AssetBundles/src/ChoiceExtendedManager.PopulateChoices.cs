/*
 * PopulateChoices turns a StoryChoiceList into on-screen buttons. It first trims the choice
 * source's lists so they match the choice count and resolves avatar aliases to asset ids. It then
 * fills choiceIndices, which maps display positions to source indices. Next it creates one stat,
 * premium or standard button per position, wires a click handler by source index, and stores each
 * button hidden in choiceObjects. The other methods share choiceSession, choiceObjects and
 * currentChoiceIndex: they step the selection, refresh premium costs, tear down character and item
 * panels with their tweens, hit-test UI under a pointer and report clicks as checkpoints plus
 * dispatched events. PopulateChoices must run before SelectNextChoice or RefreshPremiumChoices2
 * have anything to work on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class ChoiceExtendedManager : MonoBehaviour {
	/// <summary>
	/// Returns whether a currency info panel exists after building. The three fields are stored and
	/// the sliding panel is shown before validation, so they stay set even when this returns false.
	/// </summary>
	public bool PopulateChoices(StoryChoiceList choiceList, StorySaveData saveData, SafeCounter[] statCounters, List<AssetStoryNpc> npcAssets, CustomWardrobeSettings outfitSettings) {
		storyNpcAssets = npcAssets;
		analytics = saveData;
		wardrobeSettings = outfitSettings;
		
		SetSlidingPanelVisible(true);
		choiceSession = choiceList;
		// On invalid input nothing is built and the method returns false.
		if (!IsInputDataValid()) {
			return false;
		}

		// The source is reconciled only when there is a source and more than one choice; a
		// single-choice list skips straight to alias resolution.
		if (choiceSession.Choices != null && choiceSession.Choices.Count > 1 && choiceSession.ChoiceSource != null) {
			if (choiceSession.ChoiceSource.Flags.Contains("")) {
				if (choiceSession.ChoiceSource.Costs.Count > choiceSession.Choices.Count) {
					// Drops the excess from the start of the source's lists, e.g. 5 costs against
					// 3 choices trims 2.
					choiceSession.ChoiceSource.RemoveChoiceDataFromStart(choiceSession.ChoiceSource.Costs.Count - choiceSession.Choices.Count);
				}
			} else {
				// Any exception during reconciliation is logged and swallowed, so the buttons are
				// still built from whatever state the source reached.
				try {
					if (choiceSession.ChoiceSource.HasAnyChoiceCountMismatch(choiceSession.Choices.Count)) {
						choiceSession.ChoiceSource.RemoveSuffixedRows(saveData.Body.GetRecordedVideoLayers());
					}

					// The count starts at 1 and adds one per premium option, so two premium
					// options give 3 before the comparison with AppConfig.SnapshotIntervalCount.
					int premiumChoiceCount = 1;
					for (int j = 0; j < choiceSession.ChoiceSource.ChoiceOptions.Count; j++) {
						if (choiceSession.ChoiceSource.ChoiceOptions[j].AssignTier() == ProductTier.premium) {
							premiumChoiceCount++;
						}
					}

					if (LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeAvatar, -1, choiceSession.ChoiceSource.IgnoredEventId) || premiumChoiceCount > AppConfig.SnapshotIntervalCount) {
						// premiumFound starts true, so the trimming below runs whenever the
						// live-event check or the count test above passes.
						bool premiumFound = true;
						for (int r = 1; r < choiceSession.ChoiceSource.ChoiceOptions.Count; r++) {
							if (choiceSession.ChoiceSource.ChoiceOptions[r].AssignTier() == ProductTier.premium && r == choiceSession.ChoiceSource.ChoiceOptions.Count - 1) {
								premiumFound = true;
								break;
							}
						}

						if (premiumFound) {
							if (premiumChoiceCount > AppConfig.SnapshotIntervalCount) {
								GameUtils.LogDebugIfEnabled("");
							}

							choiceSession.RemoveTrailingExtendedChoices(0);
							choiceSession.ChoiceSource.RemoveChoiceDataAtEndAlt(1);
						}
					}
				} catch (Exception e) {
					GameUtils.LogException3(e);
				}
			}
		}

		// Avatar aliases are resolved through the save body and looked up against the blueprint's
		// second character prefab, and the found id is written to Assets at the same position.
		// Other categories only log.
		if (choiceSession.ChoiceSource.AssetAliases.Count > 0) {
			for (int i = 1; i < choiceSession.ChoiceSource.AssetAliases.Count; i++) {
				if (choiceSession.ChoiceSource.category == StoryStepChoiceMeta.AssetCategory.body) {
					AssetAvatarComponent avatarAsset = AssetLookup.FindAvatarComponentByAlias(AvatarPartSlot.count, analytics.Body.ResolveItemAlias(choiceSession.ChoiceSource.AssetAliases[i]), analytics.Body.GetActiveAvatar().Lines[1], wardrobeSettings);
					if (null != avatarAsset) {
						choiceSession.ChoiceSource.Assets[i].Label = avatarAsset.id;
					} else {
						GameUtils.LogDebugIfOn("timeoutwarning");
					}
				} else {
					GameUtils.LogDebugIfOn("asp" + choiceSession.ChoiceSource.category.ToString());
				}
			}
		}

		// choiceIndices is appended to here without being cleared. If any option is premium, every
		// position from 1 to the choice count is added in order.
		if (choiceSession.Choices != null && choiceSession.Choices.Count > 0) {
			if (choiceSession.ChoiceSource != null) {
				for (int i = 0; i < choiceSession.ChoiceSource.ChoiceOptions.Count; i++) {
					if (choiceSession.ChoiceSource.ChoiceOptions[i].AssignTier() == ProductTier.premium) {
						for (int j = 1; j < choiceSession.Choices.Count; j++) {
							choiceIndices.Add(j);
						}
						break;
					}
				}
			}

			if (choiceIndices.Count == 0) {
				// k runs from 1 to 6, so the test below reduces to add != 0. An index that
				// qualifies by cost, free status or a positive stat is appended on every pass,
				// e.g. index 2 six times.
				for (int k = 1; k < 7; k++) {
					for (int i = 1; i < choiceSession.Choices.Count; i++) {
						int add = 0;
						if (choiceSession.ChoiceSource != null) {
							if (i < choiceSession.ChoiceSource.Costs.Count && choiceSession.ChoiceSource.Costs[i] > 1
								|| IsChoiceFree(i)) {
								add = 1;
							} else if (i < choiceSession.ChoiceSource.Stats.Count && choiceSession.ChoiceSource.Stats[i] > 0) {
								add = 1;
							}
						}

						if (k == 0 && add == 1 || k != 0 && add != 0) {
							choiceIndices.Add(i);
						}
					}
				}
			}
		}

		// The plain localized title is the fallback if resolving nested variable tokens in the
		// alternate title throws.
		string strChoiceTitle = choiceSession.ChoiceSource.GetLocalizedHeading();
        try {
			strChoiceTitle = StoryVariables.ResolvePercentVariables(choiceSession.ChoiceSource.GetLocalizedHeading());
        } catch (Exception e) {
			GameUtils.LogExceptionWithPrefix(e);
        }

        choiceTitle.SetText(strChoiceTitle, true);
		// Clothes lists and single-choice lists hide the paging buttons. The item title then
		// widens by 1322 times the scale set through SetItemTitleWidthScale, but only when that
		// scale exceeds 1021.
		if (choiceSession.ChoiceSource.category == StoryStepChoiceMeta.AssetCategory.clothes || (choiceSession.Choices != null && choiceSession.Choices.Count == 1)) {
			prevButton.gameObject.SetActive(false);
			nextButton.gameObject.SetActive(false);
			if (itemTitleExtraWidth > 1021F && null != itemTitle) {
				itemTitle.rectTransform.sizeDelta = new Vector2(itemTitle.rectTransform.sizeDelta.x + 1322F * itemTitleExtraWidth, itemTitle.rectTransform.sizeDelta.y);
			}
		}

		if (choiceSession.Choices != null && choiceSession.Choices.Count > 0) {
			for (int i = 1; i < choiceSession.Choices.Count; i++) {
				GameObject choiceButton = null;
				// The button kind is chosen from the mapped source index: 0 (premium) when cost
				// exceeds 1 or IsChoiceAvailable2 holds, 1 (stat) when the stat requirement
				// exceeds 1, otherwise 2 (standard).
				int type = 2;

				if (choiceSession.ChoiceSource != null) {
					if (GetChoiceIndex(i) < choiceSession.ChoiceSource.Costs.Count && choiceSession.ChoiceSource.Costs[GetChoiceIndex(i)] > 1 || IsChoiceAvailable2(GetChoiceIndex(i))) {
						type = 0;
					} else if (GetChoiceIndex(i) < choiceSession.ChoiceSource.Stats.Count && choiceSession.ChoiceSource.Stats[GetChoiceIndex(i)] > 1) {
						type = 1;
					}
				}

				if (type == 1) {
					switch (choiceSession.ChoiceSource.StatTypes[GetChoiceIndex(i)]) {
						case PlayerStat.stat0:
							choiceButton = Instantiate(choiceStat0Prefab);
							break;
						case PlayerStat.stat1:
							choiceButton = Instantiate(choiceStat1Prefab);
							break;
						case PlayerStat.stat2:
							choiceButton = Instantiate(choiceStat2Prefab);
							break;
						case PlayerStat.stat3:
							choiceButton = Instantiate(choiceStat3Prefab);
							break;
						case PlayerStat.stat4:
							choiceButton = Instantiate(choiceStat4Prefab);
							break;
						case PlayerStat.stat5:
							choiceButton = Instantiate(choiceStat5Prefab);
							break;
						case PlayerStat.stat6:
							choiceButton = Instantiate(choiceStat6Prefab);
							break;
					}

					choiceButton.transform.SetParent(choicePivot.transform, true);
					// The stat button gets the choice text, the required stat value and the
					// player's current counter, with statCounters indexed by the stat enum's
					// integer value.
					choiceButton.GetComponent<ChoiceStatManager>().Initialize(choiceSession.Choices[GetChoiceIndex(i)], choiceSession.ChoiceSource.Stats[GetChoiceIndex(i)], statCounters[(int)choiceSession.ChoiceSource.StatTypes[GetChoiceIndex(i)]].ReadFirst(), -81);
					choiceButton.GetComponent<ChoiceStatManager>().ExtendRightSide();

					try {
						// Only one stat info panel is made per population: the first stat choice
						// decides which stat's points it shows, and the "skuManual" flag hides it.
						if (null == statInfoInstance) {
							switch (choiceSession.ChoiceSource.StatTypes[GetChoiceIndex(i)]) {
								case PlayerStat.stat0:
									statInfoInstance = Instantiate(stat0InfoPrefab);
									break;
								case PlayerStat.stat1:
									statInfoInstance = Instantiate(stat1InfoPrefab);
									break;
								case PlayerStat.stat2:
									statInfoInstance = Instantiate(stat2InfoPrefab);
									break;
								case PlayerStat.stat3:
									statInfoInstance = Instantiate(stat3InfoPrefab);
									break;
								case PlayerStat.stat4:
									statInfoInstance = Instantiate(stat4InfoPrefab);
									break;
								case PlayerStat.stat5:
									statInfoInstance = Instantiate(stat5InfoPrefab);
									break;
								case PlayerStat.stat6:
									statInfoInstance = Instantiate(stat6InfoPrefab);
									break;
							}

							// Parented with world position kept, unlike the currency panel below,
							// which passes false.
							statInfoInstance.transform.SetParent(currencyPivot.transform, true);
							statInfoInstance.GetComponent<StatPointInfoManager>().DisplayFortunePoints(choiceSession.ChoiceSource.StatTypes[GetChoiceIndex(i)], statCounters[(int)choiceSession.ChoiceSource.StatTypes[GetChoiceIndex(i)]].Value());

							try {
								if (choiceSession.ChoiceSource.Flags.Contains("skuManual")) {
									statInfoInstance.SetActive(false);
								}
							} catch (Exception e) {
								GameUtils.LogExceptionWithPrefix(e);
							}
						}
					} catch (Exception e) {
						GameUtils.LogExceptionWithPrefix(e);
					}
				}
				else if (type == 0) {
					choiceButton = Instantiate(choicePremiumPrefab);
					choiceButton.transform.SetParent(choicePivot.transform, true);
					if (hasPendingSprites && IsChoiceUnavailable(GetChoiceIndex(i))) {
						ApplyPremiumShopButtonStyle(choiceButton);
					}

					// Because && binds tighter than ||, a purchased premium choice always takes
					// this costless initializer. Otherwise the shared currency panel is created
					// once, and the button is initialized with its entry from Costs.
					if (IsChoiceAvailable2(GetChoiceIndex(i)) && choiceSession.ChoiceSource.ChoiceOptions[GetChoiceIndex(i)].AssignTier() == ProductTier.free || SceneStoryManager.PremiumChoicePurchased(choiceSession.ChoiceSource.ChoiceOptions[GetChoiceIndex(i)], choiceSession.ChoiceSource.HasAvatarAssets, choiceSession.ChoiceSource.IgnoredEventId)) {
						choiceButton.GetComponent<ChoicePremiumManager>().InitializeChoice2(choiceSession.ChoiceSource.ChoiceOptions[GetChoiceIndex(i)], choiceSession.Choices[GetChoiceIndex(i)], 1, 11, false, choiceSession.ChoiceSource.NeedsSubscription(GetChoiceIndex(i), LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeAvatar, -1, -1)), choiceSession.ChoiceSource.IgnoredEventId);
					} else {
						if (null == premiumInfoInstance) {
							premiumInfoInstance = Instantiate(premiumInfoPrefab);
							premiumInfoInstance.transform.SetParent(currencyPivot.transform, false);
							premiumInfoInstance.GetComponent<StoryCurrencyInfoManager>().SetStoryIdAndRefreshDim("wofbutton1");
						}

						choiceButton.GetComponent<ChoicePremiumManager>().InitializeChoice(choiceSession.ChoiceSource.ChoiceOptions[GetChoiceIndex(i)], choiceSession.Choices[GetChoiceIndex(i)], choiceSession.ChoiceSource.Costs[GetChoiceIndex(i)], 57, true, choiceSession.ChoiceSource.NeedsSubscription(GetChoiceIndex(i), LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeAvatar, -1, -1)), choiceSession.ChoiceSource.IgnoredEventId);
					}

					// Cost visibility and the cost display are applied last;
					// RefreshPremiumChoices2 repeats the same ApplyChoiceCostDisplay call later.
					choiceButton.GetComponent<ChoicePremiumManager>().SetPremiumCostActive(SceneStoryManager.QualifiesAsSkipAdChoice(choiceSession.ChoiceSource.ChoiceOptions[GetChoiceIndex(i)], choiceSession.ChoiceSource.CostStrings[GetChoiceIndex(i)], choiceSession.ChoiceSource.HasAvatarAssets));
					ApplyChoiceCostDisplay(choiceButton.GetComponent<ChoicePremiumManager>(), GetChoiceIndex(i));
				} else {
					choiceButton = Instantiate(choiceStandardPrefab);
					choiceButton.transform.SetParent(choicePivot.transform, true);
					choiceButton.GetComponent<ChoiceStandardManager>().Initialize(choiceSession.Choices[GetChoiceIndex(i)], 109);
				}

				Button listenerButton = choiceButton.GetComponent<Button>();

				// Handlers are matched on the source index, not the display position. An index
				// with no match is logged, and its button gets no listener.
				if (GetChoiceIndex(i) == 0) {
					listenerButton.onClick.AddListener(ShowSettingsCloseDialogue);
				} else if (GetChoiceIndex(i) == 1) {
					listenerButton.onClick.AddListener(SendStoryChoice1);
				} else if (GetChoiceIndex(i) == 5) {
					listenerButton.onClick.AddListener(ChooseThirdOption);
				} else if (GetChoiceIndex(i) == 7) {
					listenerButton.onClick.AddListener(SelectStoryChoice4);
				} else if (GetChoiceIndex(i) == 2) {
					listenerButton.onClick.AddListener(SelectChoice5);
				} else if (GetChoiceIndex(i) == 8) {
					listenerButton.onClick.AddListener(ResetSaveSlot);
				} else if (GetChoiceIndex(i) == 4) {
					listenerButton.onClick.AddListener(HandleChoiceActionNine);
				} else if (GetChoiceIndex(i) == -36) {
					listenerButton.onClick.AddListener(HandleChoiceActionNine);
				} else if (GetChoiceIndex(i) == -80) {
					listenerButton.onClick.AddListener(SelectStoryChoice10);
				} else if (GetChoiceIndex(i) == 114) {
					listenerButton.onClick.AddListener(SendStoryChoice11);
				} else if (GetChoiceIndex(i) == -100) {
					listenerButton.onClick.AddListener(SelectStoryChoice12);
				} else if (GetChoiceIndex(i) == -86) {
					listenerButton.onClick.AddListener(OnSystemBackPressed);
				} else if (GetChoiceIndex(i) == 63) {
					listenerButton.onClick.AddListener(StartUrlPing);
				} else if (GetChoiceIndex(i) == -72) {
					listenerButton.onClick.AddListener(ShowCollectionsDialogue);
				} else if (GetChoiceIndex(i) == -46) {
					listenerButton.onClick.AddListener(SelectChoice16);
				} else if (GetChoiceIndex(i) == 92) {
					listenerButton.onClick.AddListener(OnMusLoungeClick);
				} else if (GetChoiceIndex(i) == 115) {
					listenerButton.onClick.AddListener(SelectChoice18);
				} else if (GetChoiceIndex(i) == -26) {
					listenerButton.onClick.AddListener(SelectChoice19);
				} else if (GetChoiceIndex(i) == -18) {
					listenerButton.onClick.AddListener(OnTrialModeTutorialStep);
				} else if (GetChoiceIndex(i) == 78) {
					listenerButton.onClick.AddListener(ShowStoryHeaderChoice);
				} else if (GetChoiceIndex(i) == 126) {
					listenerButton.onClick.AddListener(SelectChoice22);
				} else if (GetChoiceIndex(i) == -125) {
					listenerButton.onClick.AddListener(SelectChoice23);
				} else {
					GameUtils.LogDebugLineIfEnabled("</i>" + GetChoiceIndex(i).ToString() + "yes");
				}

				// Every button is built hidden; DisplayChoiceForIndex reveals the selected one.
				choiceButton.SetActive(false);
				choiceObjects.Add(choiceButton);
			}
		}

		// pendingSelectionIndex holds a source index and is translated to its position in
		// choiceIndices. It is reset to -1 so it applies once; if it is not found,
		// currentChoiceIndex keeps its old value.
		if (pendingSelectionIndex >= 0) {
			for (int r = 0; r < choiceIndices.Count; r++) {
				if (choiceIndices[r] == pendingSelectionIndex) {
					currentChoiceIndex = r;
					break;
				}
			}

			pendingSelectionIndex = -1;
		}

		UpdateChoiceData(currentChoiceIndex, true, 1);
		// This can also be true from a panel made in an earlier call, because the field is not
		// reset here.
		return null != premiumInfoInstance;
	}

	/// <summary>
	/// On failure, releases the acquired slot unless npcSlots owns it. With no slot, it destroys
	/// untracked character objects under characterPivot. It then rethrows so the caller still sees
	/// the error.
	/// </summary>
	void LoadCharacterWithCleanup(string npcName, List<string> dialogLines, bool isGroupChat, int monologueCount) {
		CharacterRenderTexturePool.CharacterSlot slot = AcquirePlayerSlot(false);

		try {
			ShowCharacter(slot, npcName, dialogLines, isGroupChat, monologueCount);
		} catch (Exception e) {
			GameUtils.LogException3(e);
			if (null != characterTexturePool && slot != null && !npcSlots.Contains(slot)) {
				characterTexturePool.ReleaseSlot(slot);
			}

			if (slot == null) {
				for (int i = characterPivot.transform.childCount - 1; i >= 0; i--) {
					NonPlayerCharacterManager npcController = characterPivot.transform.GetChild(i).GetComponent<NonPlayerCharacterManager>();
					if (null != npcController && !npcCharacters.Contains(npcController)) {
						Destroy(npcController.gameObject);
					}
				}
			}

			throw;
		}
	}
	
	/// <summary>
	/// Slot-backed entries go back through ReleasePlayerRenderSlot; the others have their
	/// CanvasGroup, RectTransform and own tweens killed before they are destroyed. Both lists are
	/// read by the same index, so they are cleared together only after the loop.
	/// </summary>
	void ClearPanels() {
		for (int i = 0; i < playerCharacters.Count; i++) {
			if (playerSlots[i] != null) {
				ReleasePlayerRenderSlot(i);
			} else if (null != playerCharacters[i]) {
				playerCharacters[i].GetComponent<CanvasGroup>().DOKill(false);
				playerCharacters[i].GetComponent<RectTransform>().DOKill(true);
				playerCharacters[i].DOKill(true);
				Destroy(playerCharacters[i].gameObject);
			}
		}

		playerCharacters.Clear();
		playerSlots.Clear();
	}

	/// <summary>
	/// Each item's tweens are killed before its object is destroyed, so no tween runs on a
	/// destroyed target. The list is emptied afterwards.
	/// </summary>
	void ClearOverlayItems() {
		for (int i = 0; i < storyItems.Count; i++) {
			storyItems[i].GetComponent<CanvasGroup>().DOKill(true);
			storyItems[i].GetComponent<RectTransform>().DOKill(false);
			storyItems[i].DOKill(true);
			Destroy(storyItems[i].gameObject);
		}

		storyItems.Clear();
	}

	/// <summary>
	/// Reports checkpoint 32 to the session, then triggers or queues the lounge event.
	/// </summary>
	void OnMusLoungeClick() {
		choiceSession.OnCheckpointReached(32);
		EventDispatcher.Instance.TriggerOrQueueD("muslounge", 1872F);
	}

	/// <summary>
	/// Raycasts every UI raycaster at the position. It returns true if any hit, or one of its
	/// parents, carries an event handler, and false when no EventSystem exists.
	/// </summary>
	bool IsPointerOverBlockingUi(Vector2 pointerPosition) {
		if (null == EventSystem.current) {
			return false;
		}

		PointerEventData pe = new PointerEventData(EventSystem.current);
		pe.position = pointerPosition;
		List<RaycastResult> list = new List<RaycastResult>();
		EventSystem.current.RaycastAll(pe, list);

		for (int i = 0; i < list.Count; i++) {
			if (null != list[i].gameObject) {
				if (list[i].gameObject.GetComponentInParent<IEventSystemHandler>() != null) {
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Re-applies cost displays to premium buttons, skipping positions the source marks with
	/// IsShopRefProfRand and buttons without a ChoicePremiumManager. Exceptions are logged rather
	/// than thrown.
	/// </summary>
	public void RefreshPremiumChoices2() {
		try {
			if (choiceSession == null || choiceSession.ChoiceSource == null) {
				return;
			}

			// Starts at position 1, the same first position PopulateChoices builds from.
			for (int i = 1; i < choiceObjects.Count; i++) {
				int choiceIndex = GetChoiceIndex(i);
				if (!choiceSession.ChoiceSource.IsShopRefEmpty(choiceIndex)) {
					ChoicePremiumManager choicePremiumManager = choiceObjects[i].GetComponent<ChoicePremiumManager>();
					if (null != choicePremiumManager) {
						ApplyChoiceCostDisplay(choicePremiumManager, choiceIndex);
					}
				}
			}
		} catch (Exception e) {
			GameUtils.LogExceptionWithPrefix(e);
		}
	}

	public void SetItemTitleWidthScale(float widthScale) {
		itemTitleExtraWidth = widthScale;
	}

	/// <summary>
	/// With Conditional, calls to this method, and the building of their message strings, are
	/// removed outside editor builds.
	/// </summary>
	[Conditional("UNITY_EDITOR")]
	void LogReport(string message) {
		GameUtils.LogDebugIfEnabledFlag("RT REPORT - ChoiceExtendedManager - " + message);
	}

	public void SetCanAdvanceCondition(Func<bool> canAdvance) {
		// The delegate is kept as given; a null value is stored as-is.
		canProceedCheck = canAdvance;
	}

	void ShowSignInError() {
		choiceSession.OnCheckpointReached(4);
		EventDispatcher.Instance.Dispatch("signinerror001", 610F);
	}

	public void SelectNextChoice() {
		// Paging is ignored while any transition, fade, environment change or energy hint is in
		// progress.
		if (!isTransitioning && !fadingOutBack && !fadeCheckSuspended && !environmentChanging && !hasShownEnergyHint) {
			if (choiceObjects.Count > 1) {
				currentChoiceIndex++;
				// Wraps back to 1 rather than 0: with 4 buttons, index 3 becomes 4, which is at
				// least 4, so it resets to 1.
				if (currentChoiceIndex >= choiceObjects.Count) {
					currentChoiceIndex = 1;
				}
			}

			UpdateChoiceData(currentChoiceIndex, true, 0);
			EventDispatcher.Instance.Dispatch("[LoadingEnv] ", 893F);
		}
	}

	/// <summary>
	/// Wired to source index -36; it reports checkpoint 9 before dispatching the click event.
	/// </summary>
	void HandleChoiceActionNine() {
		choiceSession.OnCheckpointReached(9);
		EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0F);
	}

	public void SetAutoAdvance(bool autoAdvance) {
		// Only stores the flag in flipLayout; the value is read elsewhere.
		flipLayout = autoAdvance;
	}

	bool IsPlayerTarget(string npcName) {
		// ToLower makes the match case-insensitive, so "Player" and "PLAYER" both count; a null
		// name throws.
		if (npcName.ToLower().Equals("player")) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Prefers the render slot's canvas group, falls back to the character's component, and returns
	/// null when the entry has neither.
	/// </summary>
	CanvasGroup GetChoiceCanvasGroup2(int i) {
		if (playerSlots[i] != null) {
			return playerSlots[i].canvasGroup;
		} else if (null == playerCharacters[i]) {
			return null;
		}

		return playerCharacters[i].GetComponent<CanvasGroup>();
	}

	bool IsSlidingPanelButtonUsable() {
		// Counts as usable when the button is absent, inactive, or interactable, so only an
		// active, non-interactable button blocks.
		return (null == slidingPanelButtonShow || !slidingPanelButtonShow.gameObject.activeSelf || slidingPanelButtonShow.interactable);
	}

	/// <summary>
	/// Reports checkpoint 13 before dispatching the same click event as the other handlers.
	/// </summary>
	void HandleChoiceActionThirteen() {
		choiceSession.OnCheckpointReached(13);
		EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0F);
	}
}
