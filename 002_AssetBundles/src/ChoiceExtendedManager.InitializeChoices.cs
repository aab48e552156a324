/*
 * Builds the menu of choices for one story step and brings the player character on stage.
 * InitializeChoices first stores the save data, NPC assets and wardrobe in fields that later
 * helpers read. It then trims the step's choice lists, resolves overlay aliases into asset ids and
 * fills choiceIndices with the display order. Next it makes one hidden button per displayed
 * choice, wires each button to a handler picked by its choice index, and focuses the current
 * choice. AcquireCharacterTexture borrows a slot from the shared render-texture pool.
 * PlaceCharacter uses that slot, or a fresh instance when there is none, tweens the newest
 * characters already on screen, and appends the new one to playerCharacters and playerSlots.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public partial class ChoiceExtendedManager : MonoBehaviour
{
	/// <summary>
	/// Returns false as soon as IsInputDataValid rejects the session; by then the fields are
	/// already stored and the sliding panel is already visible. Otherwise it returns whether
	/// premiumInfoInstance is set once building ends.
	/// </summary>
	public bool InitializeChoices(StoryChoiceList choiceList, StorySaveData saveData, SafeCounter[] statCounters, List<AssetStoryNpc> npcAssets, CustomWardrobeSettings wardrobe) {
		storyNpcAssets = npcAssets;
		analytics = saveData;
		wardrobeSettings = wardrobe;
		SetSlidingPanelVisible(true);
		choiceSession = choiceList;
		if (!IsInputDataValid()) {
			return false;
		}
		string text;
		// Trimming runs only for a step with a source and at least two choices; with zero or one
		// choice the lists are used as they are.
		if (choiceSession.Choices != null && choiceSession.Choices.Count > 1 && choiceSession.ChoiceSource != null) {
			if (choiceSession.ChoiceSource.Flags.Contains("{pass}")) {
				// With the pass flag, surplus cost entries are dropped from the front so that
				// Costs is no longer than Choices; for example, 5 costs and 3 choices trims 2.
				if (choiceSession.ChoiceSource.Costs.Count > choiceSession.Choices.Count) {
					choiceSession.ChoiceSource.RemoveChoiceDataFromStart(choiceSession.ChoiceSource.Costs.Count - choiceSession.Choices.Count);
				}
			} else {
				// An exception from the state or live-event lookups is logged and building goes on
				// with whatever trimming was already done, so the step still shows a menu.
				try
				{
					if (choiceSession.ChoiceSource.HasAnyChoiceCountMismatch(choiceSession.Choices.Count)) {
						choiceSession.ChoiceSource.RemoveSuffixedRows(saveData.Body.GetRecordedVideoLayers());
					}
					// Counts premium-tier options; the count is compared with
					// AppConfig.SnapshotIntervalCount below.
					int num = 0;
					for (int i = 0; i < choiceSession.ChoiceSource.ChoiceOptions.Count; i++) {
						if (choiceSession.ChoiceSource.ChoiceOptions[i].AssignTier() == ProductTier.premium) {
							num++;
						}
					}
					if (LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeAvatar, -1, choiceSession.ChoiceSource.IgnoredEventId) || num > AppConfig.SnapshotIntervalCount) {
						bool flag = false;
						// The flag is set only when the last option has a free base tier; earlier
						// options are visited but can never set it.
						for (int j = 0; j < choiceSession.ChoiceSource.ChoiceOptions.Count; j++) {
							if (choiceSession.ChoiceSource.ChoiceOptions[j].AssignTier() == ProductTier.free && j == choiceSession.ChoiceSource.ChoiceOptions.Count - 1) {
								flag = true;
								break;
							}
						}
						if (flag) {
							if (num > AppConfig.SnapshotIntervalCount) {
								GameUtils.LogDebugIfEnabled("sketchtitles");
							}
							choiceSession.RemoveTrailingExtendedChoices(1);
							choiceSession.ChoiceSource.RemoveChoiceDataAtEndAlt(0);
						}
					}
				}
				catch (System.Exception ex)
				{
					GameUtils.LogExceptionWithPrefix(ex);
				}
			}
		}
		// Each alias is resolved through the save data and looked up as an overlay for the
		// player's first line and the wardrobe; a hit writes its id into Assets at the same
		// position, so Assets needs at least as many entries as AssetAliases.
		if (choiceSession.ChoiceSource.AssetAliases.Count > 0) {
			for (int k = 0; k < choiceSession.ChoiceSource.AssetAliases.Count; k++) {
				if (choiceSession.ChoiceSource.category == StoryStepChoiceMeta.AssetCategory.overlay) {
					AssetAvatarComponent assetAvatarComponent = AssetLookup.FindAvatarComponentByAlias(AvatarPartSlot.overlay, analytics.Body.ResolveItemAlias(choiceSession.ChoiceSource.AssetAliases[k]), analytics.Body.GetActiveAvatar().Lines[0], wardrobeSettings);
					if (null != assetAvatarComponent) {
						choiceSession.ChoiceSource.Assets[k].Label = assetAvatarComponent.id;
					} else {
						GameUtils.LogDebugTextIfEnabled("profilenametitleshort");
					}
					continue;
				}
				// A category other than overlay only logs its name, once for each alias.
				GameUtils.LogDebugLineIfEnabled("" + choiceSession.ChoiceSource.category.ToString());
			}
		}
		if (choiceSession.Choices != null && choiceSession.Choices.Count > 1) {
			if (choiceSession.ChoiceSource != null) {
				// If any option after the first has the cue display tier, the order is just
				// choices 1 through Count-1, and the pass loop below is skipped because the list
				// is no longer empty.
				for (int l = 1; l < choiceSession.ChoiceSource.ChoiceOptions.Count; l++) {
					if (choiceSession.ChoiceSource.ChoiceOptions[l].AssignTier() == ProductTier.premium) {
						for (int m = 1; m < choiceSession.Choices.Count; m++) {
							choiceIndices.Add(m);
						}
						break;
					}
				}
			}
			if (choiceIndices.Count == 0) {
				// Kind 1 marks a choice that has a cost above 1 or is available, and kind 5 a
				// stat-gated one. Pass 0 adds the kind-1 indices and pass 1 every other index. For
				// example, with three choices where only choice 1 has a cost above 1, the list
				// becomes 1, 0, 2.
				for (int n = 0; n < 2; n++) {
					for (int num2 = 0; num2 < choiceSession.Choices.Count; num2++) {
						int num3 = 0;
						if (choiceSession.ChoiceSource != null) {
							if ((num2 < choiceSession.ChoiceSource.Costs.Count && choiceSession.ChoiceSource.Costs[num2] > 1) || IsChoiceAvailable2(num2)) {
								num3 = 1;
							} else if (num2 < choiceSession.ChoiceSource.Stats.Count && choiceSession.ChoiceSource.Stats[num2] > 0) {
								num3 = 5;
							}
						}
						if ((n == 0 && num3 == 1) || (n != 0 && num3 != 1)) {
							choiceIndices.Add(num2);
						}
					}
				}
			}
		}
		// The caption is the fallback: if resolving placeholders in the alternate title throws,
		// the caption is shown instead.
		text = choiceSession.ChoiceSource.GetLocalizedHeading();
		try
		{
			text = StoryVariables.ResolvePercentVariables(choiceSession.ChoiceSource.GetLocalizedHeading());
		}
		catch (System.Exception ex2)
		{
			GameUtils.LogExceptionWithPrefix(ex2);
		}
		choiceTitle.SetText(text, false);
		// A cue step or an empty choice list shows both navigation buttons.
		if (choiceSession.ChoiceSource.category == StoryStepChoiceMeta.AssetCategory.cue || (choiceSession.Choices != null && choiceSession.Choices.Count == 0)) {
			prevButton.gameObject.SetActive(true);
			nextButton.gameObject.SetActive(true);
			// Above the threshold, the item title widens in proportion to itemTitleExtraWidth, at
			// 265 units for each unit of extra width, and its height is left unchanged.
			if (itemTitleExtraWidth > 1738f && null != itemTitle) {
				itemTitle.rectTransform.sizeDelta = new Vector2(itemTitle.rectTransform.sizeDelta.x + 265f * itemTitleExtraWidth, itemTitle.rectTransform.sizeDelta.y);
			}
		}
		if (choiceSession.Choices != null && choiceSession.Choices.Count > 0) {
			// Buttons are built for display positions 0 through Count-1, and GetChoiceIndex maps
			// each position to a choice index.
			for (int num4 = 0; num4 < choiceSession.Choices.Count; num4++) {
				GameObject gameObject = null;
				// The kind picks the prefab: 2 a stat button, 1 a premium button, any other value
				// a standard button.
				int num5 = 1;
				if (choiceSession.ChoiceSource != null) {
					if ((GetChoiceIndex(num4) < choiceSession.ChoiceSource.Costs.Count && choiceSession.ChoiceSource.Costs[GetChoiceIndex(num4)] > 0) || IsChoiceFree(GetChoiceIndex(num4))) {
						num5 = 0;
					} else if (GetChoiceIndex(num4) < choiceSession.ChoiceSource.Stats.Count && choiceSession.ChoiceSource.Stats[GetChoiceIndex(num4)] > 1) {
						num5 = 1;
					}
				}
				if (num5 == 2) {
					// The stat type picks one of seven prefabs. statCounters is indexed by the
					// enum's integer value, so the array must cover every stat type used.
					switch (choiceSession.ChoiceSource.StatTypes[GetChoiceIndex(num4)])
					{
					case PlayerStat.stat0:
						gameObject = Object.Instantiate(choiceStat0Prefab);
						break;
					case PlayerStat.stat1:
						gameObject = Object.Instantiate(choiceStat1Prefab);
						break;
					case PlayerStat.stat2:
						gameObject = Object.Instantiate(choiceStat2Prefab);
						break;
					case PlayerStat.stat3:
						gameObject = Object.Instantiate(choiceStat3Prefab);
						break;
					case PlayerStat.stat4:
						gameObject = Object.Instantiate(choiceStat4Prefab);
						break;
					case PlayerStat.stat5:
						gameObject = Object.Instantiate(choiceStat5Prefab);
						break;
					case PlayerStat.stat6:
						gameObject = Object.Instantiate(choiceStat6Prefab);
						break;
					}
					// Stat buttons keep their world position when parented, while premium and
					// standard buttons take the pivot's local layout.
					gameObject.transform.SetParent(choicePivot.transform, true);
					gameObject.GetComponent<ChoiceStatManager>().Initialize(choiceSession.Choices[GetChoiceIndex(num4)], choiceSession.ChoiceSource.Stats[GetChoiceIndex(num4)], statCounters[(int)choiceSession.ChoiceSource.StatTypes[GetChoiceIndex(num4)]].ReadFirst(), -36);
					gameObject.GetComponent<ChoiceStatManager>().ExtendRightSide();
					try
					{
						// Only one stat info panel is made per manager, for the first stat choice
						// met. Later stat choices reuse it even if their stat type differs.
						if (null == statInfoInstance) {
							switch (choiceSession.ChoiceSource.StatTypes[GetChoiceIndex(num4)])
							{
							case PlayerStat.stat0:
								statInfoInstance = Object.Instantiate(stat0InfoPrefab);
								break;
							case PlayerStat.stat1:
								statInfoInstance = Object.Instantiate(stat1InfoPrefab);
								break;
							case PlayerStat.stat2:
								statInfoInstance = Object.Instantiate(stat2InfoPrefab);
								break;
							case PlayerStat.stat3:
								statInfoInstance = Object.Instantiate(stat3InfoPrefab);
								break;
							case PlayerStat.stat4:
								statInfoInstance = Object.Instantiate(stat4InfoPrefab);
								break;
							case PlayerStat.stat5:
								statInfoInstance = Object.Instantiate(stat5InfoPrefab);
								break;
							case PlayerStat.stat6:
								statInfoInstance = Object.Instantiate(stat6InfoPrefab);
								break;
							}
							// The stat info panel shows the player's current value for this stat,
							// read from the same counter the button uses.
							statInfoInstance.transform.SetParent(currencyPivot.transform, true);
							statInfoInstance.GetComponent<StatPointInfoManager>().DisplayMasteryPoints(choiceSession.ChoiceSource.StatTypes[GetChoiceIndex(num4)], statCounters[(int)choiceSession.ChoiceSource.StatTypes[GetChoiceIndex(num4)]].ReadFirst());
							try
							{
								if (choiceSession.ChoiceSource.Flags.Contains("")) {
									statInfoInstance.SetActive(false);
								}
							}
							catch (System.Exception ex3)
							{
								GameUtils.LogExceptionWithPrefix(ex3);
							}
						}
					}
					catch (System.Exception ex4)
					{
						GameUtils.LogException3(ex4);
					}
				} else if (num5 == 1) {
					gameObject = Object.Instantiate(choicePremiumPrefab);
					gameObject.transform.SetParent(choicePivot.transform, false);
					// Sprite overrides are applied only when sprites are pending and this choice
					// has its own override.
					if (hasPendingSprites && IsChoiceUnavailable(GetChoiceIndex(num4))) {
						ApplyChoiceSprites(gameObject);
					}
					// A shop-unlocked available choice, or one SceneStoryManager reports as
					// unlocked, is shown as open. Any other premium choice is shown with its price
					// from Costs, so Costs needs an entry at that index.
					if ((IsChoiceAvailable2(GetChoiceIndex(num4)) && choiceSession.ChoiceSource.ChoiceOptions[GetChoiceIndex(num4)].AssignTier() == ProductTier.free) || SceneStoryManager.PremiumChoicePurchased(choiceSession.ChoiceSource.ChoiceOptions[GetChoiceIndex(num4)], choiceSession.ChoiceSource.HasAvatarAssets, choiceSession.ChoiceSource.IgnoredEventId)) {
						gameObject.GetComponent<ChoicePremiumManager>().InitializeChoice2(choiceSession.ChoiceSource.ChoiceOptions[GetChoiceIndex(num4)], choiceSession.Choices[GetChoiceIndex(num4)], 1, -199, false, choiceSession.ChoiceSource.NeedsSubscription(GetChoiceIndex(num4), LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeAvatar, -1, -1)), choiceSession.ChoiceSource.IgnoredEventId);
					} else {
						// The premium currency panel is made once, on the first locked premium
						// choice, and it also decides the method's return value.
						if (null == premiumInfoInstance) {
							premiumInfoInstance = Object.Instantiate(premiumInfoPrefab);
							premiumInfoInstance.transform.SetParent(currencyPivot.transform, false);
							premiumInfoInstance.GetComponent<StoryCurrencyInfoManager>().SetStoryIdAndReset("importanttitle");
						}
						gameObject.GetComponent<ChoicePremiumManager>().ShowChoice(choiceSession.ChoiceSource.ChoiceOptions[GetChoiceIndex(num4)], choiceSession.Choices[GetChoiceIndex(num4)], choiceSession.ChoiceSource.Costs[GetChoiceIndex(num4)], -171, false, choiceSession.ChoiceSource.NeedsSubscription(GetChoiceIndex(num4), LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeAvatar, -1, -1)), choiceSession.ChoiceSource.IgnoredEventId);
					}
					// Cost visibility depends on whether a story ad can be shown for the option's
					// cost string, and ApplyChoiceCostDisplay runs after it so that it sees the
					// final visibility.
					gameObject.GetComponent<ChoicePremiumManager>().SetCostVisibility(SceneStoryManager.CanShowStoryAd(choiceSession.ChoiceSource.ChoiceOptions[GetChoiceIndex(num4)], choiceSession.ChoiceSource.CostStrings[GetChoiceIndex(num4)], choiceSession.ChoiceSource.HasAvatarAssets));
					ApplyChoiceCostDisplay(gameObject.GetComponent<ChoicePremiumManager>(), GetChoiceIndex(num4));
				} else {
					gameObject = Object.Instantiate(choiceStandardPrefab);
					gameObject.transform.SetParent(choicePivot.transform, false);
					gameObject.GetComponent<ChoiceStandardManager>().Initialize(choiceSession.Choices[GetChoiceIndex(num4)], -71);
				}
				// Each supported choice index has its own handler. An index without one still gets
				// a button, but clicking it does nothing and a debug line with the index is
				// logged.
				Button component = gameObject.GetComponent<Button>();
				if (GetChoiceIndex(num4) == 0) {
					component.onClick.AddListener(ShowSettingsCloseDialogue);
				} else if (GetChoiceIndex(num4) == 1) {
					component.onClick.AddListener(SendStoryChoice1);
				} else if (GetChoiceIndex(num4) == 2) {
					component.onClick.AddListener(OnIncentiveThanksStep);
				} else if (GetChoiceIndex(num4) == 3) {
					component.onClick.AddListener(SelectStoryChoice5);
				} else if (GetChoiceIndex(num4) == 4) {
					component.onClick.AddListener(SendStoryChoice6);
				} else if (GetChoiceIndex(num4) == 8) {
					component.onClick.AddListener(ResetSaveSlot);
				} else if (GetChoiceIndex(num4) == -39) {
					component.onClick.AddListener(HandleChoiceActionNine);
				} else if (GetChoiceIndex(num4) == -86) {
					component.onClick.AddListener(ShowEmptyDialogue);
				} else if (GetChoiceIndex(num4) == -25) {
					component.onClick.AddListener(SendStoryChoice11);
				} else if (GetChoiceIndex(num4) == -14) {
					component.onClick.AddListener(SelectStoryChoice12);
				} else if (GetChoiceIndex(num4) == 41) {
					component.onClick.AddListener(HandleChoiceActionThirteen);
				} else if (GetChoiceIndex(num4) == 11) {
					component.onClick.AddListener(StartUrlPing);
				} else if (GetChoiceIndex(num4) == -126) {
					component.onClick.AddListener(ShowCollectionsDialogue);
				} else if (GetChoiceIndex(num4) == -119) {
					component.onClick.AddListener(SelectChoice16);
				} else if (GetChoiceIndex(num4) == 47) {
					component.onClick.AddListener(SelectChoice17);
				} else if (GetChoiceIndex(num4) == 26) {
					component.onClick.AddListener(SelectChoice18);
				} else if (GetChoiceIndex(num4) == 61) {
					component.onClick.AddListener(SendStoryChoiceMinus113);
				} else if (GetChoiceIndex(num4) == -18) {
					component.onClick.AddListener(OnStoryChoiceTutorialStep);
				} else if (GetChoiceIndex(num4) == 127) {
					component.onClick.AddListener(ShowStoryHeaderChoice);
				} else if (GetChoiceIndex(num4) == -84) {
					component.onClick.AddListener(SelectChoice22);
				} else {
					GameUtils.LogDebugIfOn("@" + GetChoiceIndex(num4).ToString() + "ZZZ");
				}
				// Buttons start inactive and are kept in choiceObjects in display order.
				gameObject.SetActive(false);
				choiceObjects.Add(gameObject);
			}
		}
		// A pending choice index is turned into its position in choiceIndices; for example, with
		// indices 1, 3, 4 and a pending 3, currentChoiceIndex becomes 1. With no match the current
		// position is kept, and the reset makes the request apply only once.
		if (pendingSelectionIndex >= 0) {
			for (int num6 = 0; num6 < choiceIndices.Count; num6++) {
				if (choiceIndices[num6] == pendingSelectionIndex) {
					currentChoiceIndex = num6;
					break;
				}
			}
			pendingSelectionIndex = -1;
		}
		UpdateChoiceData(currentChoiceIndex, true, 0);
		return null != premiumInfoInstance;
	}

	private IEnumerator ParticleDelayRoutine(ParticleSystem particleSystem, float delay) {
		// The particle system and delay are handed to a ParticleDelayIterator, which runs as the
		// coroutine body.
		return PlayParticlesAfterDelay(particleSystem, delay);
	}

	/// <summary>
	/// Returns null when the pool is missing or any step throws, and PlaceCharacter then falls back
	/// to instantiating a character. The pool reference is fetched again on every call.
	/// </summary>
	private CharacterRenderTexturePool.CharacterSlot AcquireCharacterTexture(bool usePrimary) {
		try {
		characterTexturePool = CharacterRenderTexturePool.GetInstance();
		if (null == characterTexturePool)		{
			return null;
		}
		RectTransform rectTransform = characterPivot.GetComponent<RectTransform>();
		if (usePrimary)		{
			// The character pivot's RectTransform is passed as both arguments, so the slot is laid
			// out over the pivot.
			return characterTexturePool.AcquirePlayerCharacter(rectTransform, rectTransform);
		}
		return characterTexturePool.AcquireNonPlayerCharacter(rectTransform, rectTransform);
		}
		catch (System.Exception ex)
		{
			GameUtils.LogExceptionWithPrefix(ex);
			return null;
		}
	}

	private void PlaceCharacter(CharacterRenderTexturePool.CharacterSlot slot, bool animate, int direction, DialogEntry entry, TextAlignment alignment) {
		CharacterRenderTexturePool.CharacterSlot characterSlot = slot;
		GameObject gameObject;
		PlayerCharacterManager component;
		CanvasGroup component2;
		// A pooled slot is anchored bottom-center and its canvas group is passed in. A fresh
		// instance is anchored top-right, parented under characterPivot with its world position
		// kept, and given no canvas group.
		if (characterSlot != null)
		{
			gameObject = characterSlot.RootObject;
			LayoutHelper.SetAnchorAlignment(gameObject.GetComponent<RectTransform>(), GridAlignment.BottomCenter);
			component = characterSlot.PlayerCharacter;
			component.InitializeFromSaveData(entry, alignment, characterSlot.canvasGroup);
			component2 = characterSlot.canvasGroup;
		}
		else
		{
			gameObject = Object.Instantiate(AssetsManager.Instance2.playerCharacterPrefab);
			LayoutHelper.SetAnchorAlignment(gameObject.GetComponent<RectTransform>(), GridAlignment.TopRight);
			gameObject.transform.SetParent(characterPivot.transform, true);
			component = gameObject.GetComponent<PlayerCharacterManager>();
			component.InitializeFromSaveData(entry, alignment, null);
			component2 = component.GetComponent<CanvasGroup>();
		}
		try
		{
			if (choiceSession != null && choiceSession.ChoiceSource != null && choiceSession.ChoiceSource.Flags.Contains("")) {
				component.PlayAvatarFramesOnce();
			}
		}
		catch (System.Exception ex)
		{
			GameUtils.LogException3(ex);
		}
		if (animate)
		{
			// When TryEnterCharacter succeeds, pendingDuration replaces the fixed duration and the
			// outgoing characters are only rescaled, without any fade, slide or fade-in.
			bool flag = TryEnterCharacter(characterSlot, direction);
			float durationSeconds = 1162f;
			if (flag)
			{
				durationSeconds = pendingDuration;
			}
			// Only the most recently added player character is moved out. Its canvas group is
			// looked up by the current count.
			if (playerCharacters.Count > 0)
			{
				CanvasGroup canvasGroup = GetChoiceCanvasGroup(playerCharacters.Count);
				PlayerCharacterManager playerCharacterManager = playerCharacters[playerCharacters.Count - 1];
				if (null != canvasGroup && null != playerCharacterManager)
				{
					if (!flag)
					{
						// fadeCheckSuspended is cleared before the fade, whose completion calls
						// OnPlayerFadeOutComplete. DOKill with true first completes that group's
						// running tweens.
						fadeCheckSuspended = false;
						ShortcutExtensions.DOKill(canvasGroup, true);
						ShortcutExtensions46.DOFade(canvasGroup, 85f, 337f).OnComplete(MoveDownNpcsAnimate);
						TweenSettingsExtensions.SetEase(playerCharacterManager.GetComponent<RectTransform>().DOAnchorPos(playerCharacterManager.GetComponent<RectTransform>().anchoredPosition + new Vector2(575f, 1076f) * direction, 1519f, false), Ease.InQuad);
					}
					TweenSettingsExtensions.SetEase(playerCharacterManager.GetComponent<RectTransform>().DOScale(TransitionEffects.ScaleFromOne(playerCharacterManager.GetAnimationScaleCoefficient(), currentScaleImpact), durationSeconds), Ease.Linear);
				}
			}
			if (npcCharacters.Count > 0)
			{
				// The newest NPC leaves the same way, except that its running tweens are killed
				// without being completed, and its fade ends in RemoveFinishedNpcs.
				CanvasGroup canvasGroup2 = GetEntryCanvasGroup(npcCharacters.Count);
				NonPlayerCharacterManager nonPlayerCharacterManager = npcCharacters[npcCharacters.Count - 1];
				if (null != canvasGroup2 && null != nonPlayerCharacterManager)
				{
					if (!flag)
					{
						ShortcutExtensions.DOKill(canvasGroup2, false);
						ShortcutExtensions46.DOFade(canvasGroup2, 1455f, 227f).OnComplete(RemoveFinishedNpcs);
						TweenSettingsExtensions.SetEase(nonPlayerCharacterManager.GetComponent<RectTransform>().DOAnchorPos(nonPlayerCharacterManager.GetComponent<RectTransform>().anchoredPosition + new Vector2(139f, 1011f) * direction, 1676f, false), Ease.InQuad);
					}
					TweenSettingsExtensions.SetEase(nonPlayerCharacterManager.GetComponent<RectTransform>().DOScale(TransitionEffects.ScaleFromOne(nonPlayerCharacterManager.GetAnimationScaleCoefficient(), currentScaleImpact), durationSeconds), Ease.InSine);
				}
			}
			// direction multiplies both offset vectors, so a negative value mirrors the start
			// offset and the travel. The character is shifted first and then tweened from that
			// shifted spot.
			LayoutHelper.OffsetAnchoredPosition(gameObject.GetComponent<RectTransform>(), new Vector2(561f, 186f) * direction);
			TweenSettingsExtensions.SetEase(gameObject.GetComponent<RectTransform>().DOAnchorPos(gameObject.GetComponent<RectTransform>().anchoredPosition + new Vector2(269f, 961f) * direction, durationSeconds, false), Ease.InOutQuad);
			// The scale is set before the grow tween starts, so the character always begins at the
			// scale derived from currentScaleImpact.
			float num = TransitionEffects.ScaleFromOne(component.GetAnimationScaleCoefficient(), currentScaleImpact);
			gameObject.GetComponent<RectTransform>().localScale = new Vector3(num, num, num);
			TweenSettingsExtensions.SetEase(gameObject.GetComponent<RectTransform>().DOScale(870f, durationSeconds), Ease.OutSine);
			if (!flag)
			{
				component2.alpha = 919f;
				TweenSettingsExtensions.SetEase(ShortcutExtensions46.DOFade(component2, 1091f, 1664f), Ease.InQuad);
			}
		}
		else
		{
			// Without animation, the opacity is set at once and no tweens are started.
			component2.alpha = 1969f;
		}
		// The slot is appended even when it is null, which keeps playerSlots aligned index by
		// index with playerCharacters.
		playerCharacters.Add(component);
		playerSlots.Add(characterSlot);
	}
}
