/*
 * Builds and drives the multi-option story choice panel. Initialize2 runs first and fills the
 * shared state that the later handlers read: ChoiceData, storyContext, DisplayIndices,
 * choiceButtonObjects and the shared currency or stat info widget. It orders the option indices,
 * shows the item, NPC or player figure named by the choice meta, and creates one button per option
 * under choicePivot. It then stretches the panel to fit the button count. When a choice is picked
 * or cancelled, the selection and cancellation handlers read the option index stored in
 * ChoiceData. They use that index to pick premium or standard sounds and particles, and, on newer
 * versions, to record the choice in the story save.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public partial class ChoiceExtendedOneToManyManager : MonoBehaviour {

	/// <summary>
	/// Returns false when the input data fails validation or the speaker kind is unsupported.
	/// Otherwise it returns whether a shared currency info widget was created, which only happens
	/// for at least one unpurchased currency option.
	/// </summary>
	private bool Initialize2( ChoiceContext plotChoice, StorySaveData scriptRef, SafeCounter[] statCounters, List<AssetStoryNpc> npcElements ) {
		storyContext = scriptRef;
		npcAssets = npcElements;
		// The fade and panel transition start before validation, so they have already been started
		// even when this method returns false.
		this.canvasGroupAlpha.SetDirection(false);
		this.canvasGroupAlpha.PlayAnimation(false);
		AnimatePanelTransition2( true );
		ChoiceData = plotChoice;
		if ( false == IsInputDataValid() ) {
			return false;
		}
		// Only from version 2 on, and only when some option carries a cost or stat. The option
		// entries are pruned against the save's choice history before any indices or buttons are
		// built from them. A failure here is logged, and setup continues with the unpruned meta.
		if ( 2 <= version && null != ChoiceData.ChoiceTexts && 0 < ChoiceData.ChoiceTexts.Count && null != ChoiceData.Meta ) {
			try {
				if ( true == ChoiceData.Meta.HasAnyCostOrStat(ChoiceData.ChoiceTexts.Count) ) {
					ChoiceData.Meta.RemovePlusEntries(scriptRef.Body.GetRecordedVideoLayers());
				}
			}
			catch ( Exception e ) {
				GameUtils.LogException3(e);
			}
		}

		if ( null != ChoiceData.ChoiceTexts && 0 < ChoiceData.ChoiceTexts.Count ) {
			if ( null != ChoiceData.Meta ) {
				// If any option is of bulk tier, every option is shown in its natural order (0, 1,
				// 2, …). The break keeps the indices from being added more than once.
				for ( int aindex = 0; aindex < ChoiceData.Meta.Options.Count; ++aindex ) {
					if ( ProductTier.bulk == ChoiceData.Meta.Options[aindex].AssignTier() ) {
						for ( int i = 0; i < ChoiceData.ChoiceTexts.Count; ++i ) {
							DisplayIndices.Add(i);
						}
						break;
					}
				}
			}
			// Only currency options are pulled to the front; stat-gated options (premiumPoints 2)
			// land in the second pass with the free ones. Example: CostTotals [0,5,0] and
			// StatValues [0,0,3] give DisplayIndices [1,0,2].
			if ( 0 == DisplayIndices.Count ) { //no bulk option found in this choice
				for ( int j = 0; j < 2; ++j ) { //two passes- premium choices first, then all others
					for ( int i = 0; i < ChoiceData.ChoiceTexts.Count; ++i ) {
						int premiumPoints = 0;
						if ( null != ChoiceData.Meta ) {
							// The bounds checks let CostTotals and StatValues be shorter than
							// ChoiceTexts; an option with no entry counts as free. Cost wins over
							// stat when both are positive.
							if ( i < ChoiceData.Meta.CostTotals.Count && 0 < ChoiceData.Meta.CostTotals[i] ) {
								premiumPoints = 1;
							}
							else if ( i < ChoiceData.Meta.StatValues.Count && 0 < ChoiceData.Meta.StatValues[i] ) {
								premiumPoints = 2;
							}
						}
						if ( ( 0 == j && 1 == premiumPoints ) || ( 0 != j && 1 != premiumPoints ) ) {
							DisplayIndices.Add(i);
						}
					}
				}
			}
		}
		// The unresolved localized title is kept as the fallback if variable substitution throws.
		string title = ChoiceData.Meta.GetLocalizedTitleThird();
		try {
			title = StoryVariables.ResolvePercentVariables( ChoiceData.Meta.GetLocalizedTitleThird() );
		} catch ( Exception e ) {
			GameUtils.LogException3(e);
		}
		this.choiceTitle.SetText( title, true ); //title
		if ( StoryChoiceMeta.SpeakerKind.item == ChoiceData.Meta.Kind2 ) { //instantiate and initialize story item prefab
			this.storyItemPivot.SetActive(true);
			string itemIdentifier = ChoiceData.Meta.AssetName;
			// Save data of version 2 or later maps the meta's asset name through the save before
			// lookup; older saves use the name as written.
			if ( scriptRef.Body.GetVersion() >= 2 ) {
				itemIdentifier = scriptRef.Body.ResolveItemAlias(ChoiceData.Meta.AssetName);
			}
			GameObject storyItem = MonoBehaviour.Instantiate(this.storyItemPrefab) as GameObject;
			storyItem.transform.SetParent(this.storyItemPivot.transform, false);
			storyItemManager = storyItem.GetComponent<StoryItemManager>();
			storyItemManager.Initialize(AssetLookup.FindStoryItem(itemIdentifier), false);
			// Nudges the item 30 units up inside its pivot after it is parented.
			LayoutHelper.OffsetPosition(storyItemManager.GetComponent<RectTransform>(), 0, 30);
		}
		else if ( StoryChoiceMeta.SpeakerKind.npc == ChoiceData.Meta.Kind2 ) { //instantiate and initialize NPC prefab
			this.storyItemPivot.SetActive(false);
			string npcIdentifier = ChoiceData.Meta.AssetName;
			try {
				// If the lookup has no NPC under the resolved id, the id is swapped for an entry
				// in npcAssets that lists it in its mappings. Any exception keeps whatever
				// identifier was reached so far.
				npcIdentifier = scriptRef.Body.ResolveItemAlias(ChoiceData.Meta.AssetName);
				if ( null != this.npcAssets && null == AssetLookup.FindStoryNpc( npcIdentifier, "" ) ) { //NPC Id not found- check for NPC replacement
					for ( int npc = 0; npc < this.npcAssets.Count; ++npc ) {
						if ( null != this.npcAssets[npc] ) {
							for ( int aka = 0; aka < this.npcAssets[npc].mappings.Count; ++aka ) {
								if ( this.npcAssets[npc].mappings[aka].Equals(npcIdentifier) ) {
									GameUtils.LogDebugIfEnabled("Character " + npcIdentifier + " not found, replacing with " + this.npcAssets[npc].id);
									npcIdentifier = this.npcAssets[npc].id;
									// The break leaves only the inner mapping loop, so later
									// assets are still scanned against the already replaced
									// identifier.
									break;
								}
							}
						}
					}
				}
			}
			catch ( Exception e ) {
				GameUtils.LogException3(e);
			}
			// The false argument asks for a non-player slot. A null result falls through to
			// building a standalone NPC prefab under characterPivot.
			this.npcRenderSlot = AcquireCharacterRenderTexture(false);
			if ( null != this.npcRenderSlot ) {
				LayoutHelper.AlignPivot( this.npcRenderSlot.RootObject.GetComponent<RectTransform>(), GridAlignment.BottomCenter );
				this.nonPlayerCharacterManager = this.npcRenderSlot.NonPlayerCharacter;
				this.nonPlayerCharacterManager.Initialize(npcIdentifier, scriptRef.Body.GetFilteredItems(), HorizontalDirection.center, false);
			}
			else {
				GameObject npc = MonoBehaviour.Instantiate(AssetsManager.Instance2.nonPlayerCharacterPrefab) as GameObject;
				LayoutHelper.AlignPivot( npc.GetComponent<RectTransform>(), GridAlignment.BottomCenter );
				npc.transform.SetParent(this.characterPivot.transform, false);
				nonPlayerCharacterManager = npc.GetComponent<NonPlayerCharacterManager>();
				nonPlayerCharacterManager.Initialize(npcIdentifier, scriptRef.Body.GetFilteredItems(), HorizontalDirection.center, false);
			}
			this.nonPlayerCharacterManager.AnimateAppearance(StoryTransitionType.animationChoiceMetaAppearFromRight);
		}
		else if ( 0 == ChoiceData.Meta.Kind2 ) { //0 suggests a PC
			this.storyItemPivot.SetActive(false);
			// The true argument asks for a player slot. The slot's render texture is passed to the
			// player manager, while the fallback prefab gets null instead.
			this.playerRenderSlot = AcquireCharacterRenderTexture(true);
			if ( null != this.playerRenderSlot ) {
				LayoutHelper.AlignPivot( this.playerRenderSlot.RootObject.GetComponent<RectTransform>(), GridAlignment.BottomCenter );
				this.playerCharacterManager = this.playerRenderSlot.PlayerCharacter;
				this.playerCharacterManager.InitializeFromSaveData( scriptRef.Body.GetActiveAvatar(), TextAlignment.center, this.playerRenderSlot.canvasGroup );
			}
			else {
				GameObject pc = MonoBehaviour.Instantiate(AssetsManager.Instance2.playerCharacterPrefab) as GameObject;
				LayoutHelper.AlignPivot( pc.GetComponent<RectTransform>(), GridAlignment.BottomCenter );
				pc.transform.SetParent(this.characterPivot.transform, false);
				this.playerCharacterManager = pc.GetComponent<PlayerCharacterManager>();
				this.playerCharacterManager.InitializeFromSaveData( scriptRef.Body.GetActiveAvatar(), TextAlignment.center, null );
			}
			this.playerCharacterManager.AnimateAppearance(StoryTransitionType.animationChoiceMetaAppearFromLeft);
		}
		else if ( StoryChoiceMeta.SpeakerKind.none == ChoiceData.Meta.Kind2 ) {
			this.storyItemPivot.SetActive(false);
		}
		else {
			// Returns before any buttons are built, but a figure or item created earlier is left
			// in place.
			GameUtils.LogDebugIfOn("ChoiceExtendedOneToManyManager.Initialize() - choice type not supported:" + ChoiceData.Meta.Kind2.ToString());
			return false;
		}
		
		// Counts the buttons placed so far, so each button is shifted by its position in display
		// order rather than by its option index. With a choiceOffset of 100, the third button
		// moves 200 units.
		int rebasedOrderIndex = 0;
		if ( null != ChoiceData.ChoiceTexts && 0 < ChoiceData.ChoiceTexts.Count ) {
			for ( int i = 0; i < ChoiceData.ChoiceTexts.Count; i++ ) { //use the display index order for i
				GameObject instance = null;
				int premiumPoints = 0;
				if ( null != ChoiceData.Meta ) {
					// The same currency-before-stat classification as the sorting pass, applied to
					// the option that GetChoiceIndex2 returns for i.
					if ( this.GetChoiceIndex2(i) < ChoiceData.Meta.CostTotals.Count && 0 < ChoiceData.Meta.CostTotals[this.GetChoiceIndex2(i)] ) {
						premiumPoints = 1; //this option requires currency
					}
					else if ( this.GetChoiceIndex2(i) < ChoiceData.Meta.StatValues.Count && 0 < ChoiceData.Meta.StatValues[this.GetChoiceIndex2(i)] ) {
						premiumPoints = 2; //this option requires stat points
					}
				}

				if ( 2 == premiumPoints ) { //stat points required
					// Each stat type has its own button prefab. The player's current value comes
					// from statCounters indexed by the stat type's integer value, so statCounters
					// must hold an entry for every type used.
					switch ( ChoiceData.Meta.StatTypes[this.GetChoiceIndex2(i)] ) { //instantiate and initialize stat choice prefab
					case PlayerStat.stat0:
						instance = MonoBehaviour.Instantiate(this.choiceStat0Prefab) as GameObject;
						break;
					case PlayerStat.stat1:
						instance = MonoBehaviour.Instantiate(this.choiceStat1Prefab) as GameObject;
						break;
					case PlayerStat.stat2:
						instance = MonoBehaviour.Instantiate(this.choiceStat2Prefab) as GameObject;
						break;
					case PlayerStat.stat3:
						instance = MonoBehaviour.Instantiate(this.choiceStat3Prefab) as GameObject;
						break;
					case PlayerStat.stat4:
						instance = MonoBehaviour.Instantiate(this.choiceStat4Prefab) as GameObject;
						break;
					case PlayerStat.stat5:
						instance = MonoBehaviour.Instantiate(this.choiceStat5Prefab) as GameObject;
						break;
					case PlayerStat.stat6:
						instance = MonoBehaviour.Instantiate(this.choiceStat6Prefab) as GameObject;
						break;
					}
					instance.transform.SetParent(this.choicePivot.transform, false);
					instance.GetComponent<ChoiceStatManager>().Initialize(ChoiceData.ChoiceTexts[this.GetChoiceIndex2(i)], ChoiceData.Meta.StatValues[this.GetChoiceIndex2(i)], statCounters[(int)ChoiceData.Meta.StatTypes[this.GetChoiceIndex2(i)]].Value(), forcedChoiceWidth);
					instance.GetComponent<ChoiceStatManager>().ExtendRightSide();
					try {
						// Only the first stat option builds the info widget, using that option's
						// stat type. Later stat options share it even when they gate on a
						// different stat.
						if ( null == this.statInfoInstance ) { //one stat info shared by all stat choices
							switch ( ChoiceData.Meta.StatTypes[this.GetChoiceIndex2(i)] ) { //instantiate and initialize stat point prefab (above the currency pivot)
							case PlayerStat.stat0:
								this.statInfoInstance = MonoBehaviour.Instantiate(this.stat0InfoPrefab) as GameObject;
								break;
							case PlayerStat.stat1:
								this.statInfoInstance = MonoBehaviour.Instantiate(this.stat1InfoPrefab) as GameObject;
								break;
							case PlayerStat.stat2:
								this.statInfoInstance = MonoBehaviour.Instantiate(this.stat2InfoPrefab) as GameObject;
								break;
							case PlayerStat.stat3:
								this.statInfoInstance = MonoBehaviour.Instantiate(this.stat3InfoPrefab) as GameObject;
								break;
							case PlayerStat.stat4:
								this.statInfoInstance = MonoBehaviour.Instantiate(this.stat4InfoPrefab) as GameObject;
								break;
							case PlayerStat.stat5:
								this.statInfoInstance = MonoBehaviour.Instantiate(this.stat5InfoPrefab) as GameObject;
								break;
							case PlayerStat.stat6:
								this.statInfoInstance = MonoBehaviour.Instantiate(this.stat6InfoPrefab) as GameObject;
								break;
							}
							this.statInfoInstance.transform.SetParent(this.currencyPivot.transform, false);
							this.statInfoInstance.GetComponent<StatPointInfoManager>().Initialize(ChoiceData.Meta.StatTypes[this.GetChoiceIndex2(i)], statCounters[(int)ChoiceData.Meta.StatTypes[this.GetChoiceIndex2(i)]].Value());
							try {
								// A "hidestatinfo" flag hides the widget but still creates it. A
								// failure reading the flags leaves it visible.
								if ( ChoiceData.Meta.Flags.Contains("hidestatinfo") ) {
									this.statInfoInstance.SetActive(false);
								}
							}
							catch ( Exception e ) {
								GameUtils.LogException3(e);
							}
						}
					}
					catch ( Exception e ) {
						GameUtils.LogException3(e);
					}
				}
				else if ( 1 == premiumPoints ) { //premiums required
					instance = MonoBehaviour.Instantiate(this.choicePremiumPrefab) as GameObject;
					instance.transform.SetParent(this.choicePivot.transform, false);
					
					// An option already bought is initialized with a cost of 0 and does not create
					// the currency info widget.
					if ( SceneStoryManager.PremiumChoicePurchased( ChoiceData.Meta.Options[this.GetChoiceIndex2(i)], ChoiceData.Meta.BypassSubscription, ChoiceData.Meta.IgnoredEventId ) ) { //if this choice was purchased before, show it as owned
						instance.GetComponent<ChoicePremiumManager>().Initialize(ChoiceData.Meta.Options[this.GetChoiceIndex2(i)], ChoiceData.ChoiceTexts[this.GetChoiceIndex2(i)], 0, forcedChoiceWidth, false, ChoiceData.Meta.IsChoiceBlockedForPremium(this.GetChoiceIndex2(i), LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeAvatar, -1, -1)), ChoiceData.Meta.IgnoredEventId);
					}
					else { //otherwise, start with the base cost
						// Created once, for the first unpurchased currency option, and parented
						// under currencyPivot. Its existence drives this method's return value.
						if ( null == this.premiumInfoInstance ) { //all premium choice buttons share this record
							this.premiumInfoInstance = MonoBehaviour.Instantiate(this.premiumInfoPrefab) as GameObject;
							this.premiumInfoInstance.transform.SetParent(this.currencyPivot.transform, false);
							this.premiumInfoInstance.GetComponent<StoryCurrencyInfoManager>().Initialize("OnStoryCurrencyInfoClick");
						}
						instance.GetComponent<ChoicePremiumManager>().Initialize(ChoiceData.Meta.Options[this.GetChoiceIndex2(i)], ChoiceData.ChoiceTexts[this.GetChoiceIndex2(i)], ChoiceData.Meta.CostTotals[this.GetChoiceIndex2(i)], forcedChoiceWidth, false, ChoiceData.Meta.IsChoiceBlockedForPremium(this.GetChoiceIndex2(i), LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeAvatar, -1, -1)), ChoiceData.Meta.IgnoredEventId);
					}
					// Runs for both owned and unowned currency options, after the button has been
					// initialized.
					instance.GetComponent<ChoicePremiumManager>().SwitchCost( SceneStoryManager.QualifiesAsAdBasedChoice(ChoiceData.Meta.Options[this.GetChoiceIndex2(i)], ChoiceData.Meta.CostLabels[this.GetChoiceIndex2(i)], ChoiceData.Meta.BypassSubscription) );
				}
				else {
					//no cost or stat required
					instance = MonoBehaviour.Instantiate(this.choiceStandardPrefab) as GameObject;
					instance.transform.SetParent(this.choicePivot.transform, false);
					instance.GetComponent<ChoiceStandardManager>().Initialize(ChoiceData.ChoiceTexts[this.GetChoiceIndex2(i)], forcedChoiceWidth);
				}
				// The offset is added to the prefab's own anchored position rather than replacing
				// it.
				instance.GetComponent<RectTransform>().anchoredPosition += new Vector2(0, this.choiceOffset * rebasedOrderIndex );

				Button button = instance.GetComponent<Button>();
				// Listeners are chosen by the original option index, not the display position, so
				// reordering keeps each button tied to its own option. Options with an index above
				// 5 get no listener.
				if ( this.GetChoiceIndex2(i) == 0 ) {
					button.onClick.AddListener(this.HandleStoryChoiceClick);
				}
				else if ( this.GetChoiceIndex2(i) == 1 ) {
					button.onClick.AddListener(this.SelectChoiceOne);
				}
				else if ( this.GetChoiceIndex2(i) == 2 ) {
					button.onClick.AddListener(this.SelectSecondChoice);
				}
				else if ( this.GetChoiceIndex2(i) == 3 ) {
					button.onClick.AddListener(this.SelectStoryChoice);
				}
				else if ( this.GetChoiceIndex2(i) == 4 ) {
					button.onClick.AddListener(this.SelectChoiceFour);
				}
				else if ( this.GetChoiceIndex2(i) == 5 ) {
					button.onClick.AddListener(this.SelectFifthStoryChoice);
				}
				// Kept so the reveal coroutine and the layout step below can act on every button
				// built.
				this.choiceButtonObjects.Add( instance );
				rebasedOrderIndex++;
			}
		}
		if ( this.choiceButtonObjects.Count > 0 ) { //animate in all instances
			StartCoroutine(RevealChoicesRoutine());
		}
		// From version 2 on, each button beyond two grows the panel and raises both pivots by one
		// choiceOffset. Math.Abs keeps the shift positive whatever the sign of choiceOffset.
		// Example: offset 100 and 4 buttons gives TotalOffset 200.
		if ( 2 <= version && 2 < this.choiceButtonObjects.Count ) { //move the fixed UI up for each choice beyond two
			try {
				this.TotalOffset = System.Math.Abs( this.choiceOffset * ( this.choiceButtonObjects.Count - 2 ) );
				RectTransform panelTransform = this.slidingPanel.GetComponent<RectTransform>();
				if ( null != panelTransform ) {
					LayoutHelper.SetHeight( panelTransform, LayoutHelper.GetHeight(panelTransform) + this.TotalOffset );
				}
				RectTransform pivotTransform = this.choicePivot.GetComponent<RectTransform>();
				if ( null != pivotTransform ) {
					LayoutHelper.OffsetPosition( pivotTransform, 0, this.TotalOffset );
				}
				RectTransform currencyTransform = this.currencyPivot.GetComponent<RectTransform>();
				if ( null != currencyTransform ) {
					LayoutHelper.OffsetPosition( currencyTransform, 0, this.TotalOffset );
				}
			}
			catch ( Exception e ) {
				GameUtils.LogException3(e);
			}
		}
		else if ( 2 <= this.version && 1 == this.choiceButtonObjects.Count ) {
			try {
				this.TotalOffset = choiceOffset / 2;
				RectTransform panelTransform = this.slidingPanel.GetComponent<RectTransform>();
				if ( null != panelTransform ) {
					LayoutHelper.SetHeight( panelTransform, LayoutHelper.GetHeight(panelTransform) + this.TotalOffset );
				}
				RectTransform pivotTransform = this.choicePivot.GetComponent<RectTransform>();
				if ( null != pivotTransform ) {
					LayoutHelper.OffsetPosition( pivotTransform, 0, this.TotalOffset );
				}
				RectTransform currencyTransform = this.currencyPivot.GetComponent<RectTransform>();
				if ( null != currencyTransform ) {
					LayoutHelper.OffsetPosition( currencyTransform, 0, this.TotalOffset );
				}
			}
			catch ( Exception e ) {
				GameUtils.LogException3(e);
			}
		}

		return ( null != this.premiumInfoInstance ); //true when a premium choice shows the currency info
	}
	
	/// <summary>
	/// Maps a display position to an original option index. The List indexer throws
	/// ArgumentOutOfRangeException when i is not below DisplayIndices.Count.
	/// </summary>
	private int GetDisplayIndex( int i ) {
		return this.DisplayIndices[i];
	}
	
	private void SubscribeAvatarDownloadEvent() {
		// Runs ResolveChoiceSelection each time the avatar screen download success event is
		// dispatched.
		EventDispatcher.Instance.Subscribe("OnAvatarScreenAssetsDownloadSuccess", new UnityAction(this.ResolveChoiceSelection));
	}

	private void HandleEnvironmentLoadFailed() {
		// Stores 6 as the chosen index before raising the event, with the value passed alongside
		// it.
		this.ChoiceData.OnCheckpointReached(6);
		EventDispatcher.Instance.TriggerOrQueueD("[LoadingEnv] ", 1288.0f);
	}

	/// <summary>
	/// Returns a pooled player slot when initial is true and a non-player slot otherwise, with
	/// characterPivot's rect given as both view arguments. Returns null when no pool instance
	/// exists or an exception is thrown.
	/// </summary>
	private CharacterRenderTexturePool.CharacterSlot AcquireCharacterSlot2(bool initial) {
		try {
			this.renderTexturePool = CharacterRenderTexturePool.GetInstance();
			if ( null == this.renderTexturePool ) {
				return null;
			}
			RectTransform fromView = this.characterPivot.GetComponent<RectTransform>();
			if ( initial ) {
				return this.renderTexturePool.AcquirePlayerCharacter(fromView, fromView);
			}
			return this.renderTexturePool.AcquireNonPlayerCharacter(fromView, fromView);
		}
		catch ( Exception e ) {
			GameUtils.LogException3(e);
			return null;
		}
	}

	private void ApplyChoiceSelection() {
		// The checkpoint stored in ChoiceData serves as the option index. A positive cost within
		// CostTotals' bounds marks a premium pick; a missing entry or zero cost takes the standard
		// branch.
		if ( null != this.ChoiceData.Meta.CostTotals && this.ChoiceData.GetCheckpoint() < this.ChoiceData.Meta.CostTotals.Count && 0 < this.ChoiceData.Meta.CostTotals[this.ChoiceData.GetCheckpoint()] ) { //premium choice check
			// The && chain short-circuits, so each sound is tried only when every earlier one
			// returned false. The last call runs only when all three fail.
			if (
			false == AudioManager.SharedInstance.PlaySfxOptimized("{story}", false) &&
			false == AudioManager.GetInstanceSafe().PlaySfxOptimized("allpattern", true) &&
			false == AudioManager.GetSnapshotInstance().PlaySfxOptimized("clthc" + Account.Instance2.GetActiveEntry().AnthologyIndex.ToString(), true) ) {
				AudioManager.GetInstanceChecked().PlaySfxOptimized("", true);
			}
			this.premiumParticles.GetComponent<AnimationScale>().PlayAnimation();
			this.premiumParticles.Play();
			HideCharacterEffects(true);
			// The premium branch hides character effects and reveals after its own delay, while
			// the standard branch shows them and re-enables back navigation after a shorter one.
			StartCoroutine(CreateStoryRevealRoutine(1827.0f));
		}
		else { //standard meta choice, no currency required
			if (
			false == AudioManager.SharedInstance.PlaySfxOptimized("", false) &&
			false == AudioManager.GetSnapshotInstance().PlaySfxOptimized("userpublicprofileanthology", true) &&
			false == AudioManager.GetInstanceSafe().PlaySfxMode("$SETPOV" + Account.Instance2.GetActiveSlot().AnthologyIndex.ToString(), false) ) {
				AudioManager.SharedInstance.PlaySfx("ProfileItem2.OnPublicProfileThemeDownloadSuccess(): a dropped download completed while the request for theme ", true);
			}
			this.standardParticles.GetComponent<AnimationScale>().PlayAnimation();
			this.standardParticles.Play();
			ShowCharacterEffects(false);
			StartCoroutine(DelayEnableBackButton(471.0f));
		}
		try {
			// From version 5 on, with a non-empty prefix, records prefix + "(" + index. Example:
			// prefix "ch1" and option 2 record "ch1(2". A failure is logged and does not undo the
			// effects already started.
			if ( 5 <= this.version && null != this.storyContext && null != this.ChoiceData.Meta && null != this.ChoiceData.Meta.ChoicePrefix && 0 < this.ChoiceData.Meta.ChoicePrefix.Length ) {
				this.storyContext.Body.LogEvent(this.ChoiceData.Meta.ChoicePrefix + "(" + this.ChoiceData.GetCheckpoint().ToString());
			}
		}
		catch ( Exception e ) {
			GameUtils.LogExceptionWithPrefix(e);
		}
	}

	private void SubscribeLayerEvent() {
		// Runs PlayChoiceConfirmEffects each time the "layer" event is dispatched.
		EventDispatcher.Instance.Subscribe("layer", new UnityAction(this.PlayChoiceConfirmEffects));
	}

	private void ApplyChoiceCancellation() {
		// Uses the same premium test as the selection path, but with a different sound chain, a
		// looped scale tween and a different delay.
		if ( null != this.ChoiceData.Meta.CostTotals && this.ChoiceData.GetCheckpoint() < this.ChoiceData.Meta.CostTotals.Count && 0 < this.ChoiceData.Meta.CostTotals[this.ChoiceData.GetCheckpoint()] ) { //premium choice check
			if (
			false == AudioManager.GetInstanceChecked().PlaySfxMode("ong", false) &&
			false == AudioManager.GetSnapshotInstance().PlaySfxOptimized(" is not resident after the download, the profile keeps the default art", false) &&
			false == AudioManager.SharedInstance.PlaySfxMode("_ThresholdYUV" + Account.Instance2.GetActiveEntry().AnthologyIndex.ToString(), false) ) {
				AudioManager.GetInstanceChecked().PlaySfx("SocialStatsUserPublicProfile.modified = false, OnPopupProfileUIDInputEndEdit()", false);
			}
			this.premiumParticles.GetComponent<AnimationScale>().PlayAnimation();
			this.premiumParticles.Play();
			HideCharacterEffects(false);
			StartCoroutine(WaitForDelay(514.0f));
		}
		else { //standard meta choice, no currency required
			// As in the other chains, the final call plays only when all three earlier attempts
			// return false.
			if (
			false == AudioManager.GetInstanceChecked().PlaySfxMode("rt", false) &&
			false == AudioManager.GetSnapshotInstance().PlaySfxOptimized("YYY", true) &&
			false == AudioManager.GetInstanceSafe().PlaySfxOptimized("OnPopupAvatarCollectionsInputCancel" + Account.Instance2.GetFallbackSlot().AnthologyIndex.ToString(), true) ) {
				AudioManager.GetInstanceVerified().PlaySfxMode(")", false);
			}
			this.standardParticles.GetComponent<AnimationScale>().PlayAnimation();
			this.standardParticles.Play();
			HideCharacterEffects(true);
			StartCoroutine(WaitForDelay(447.0f));
		}
		try {
			// Gated from version 8 on, with a prefix longer than one character, and records prefix
			// + "@" + index. Example: "ch1" with option 2 records "ch1@2".
			if ( 8 <= this.version && null != this.storyContext && null != this.ChoiceData.Meta && null != this.ChoiceData.Meta.ChoicePrefix && 1 < this.ChoiceData.Meta.ChoicePrefix.Length ) {
				this.storyContext.Body.LogEvent(this.ChoiceData.Meta.ChoicePrefix + "@" + this.ChoiceData.GetCheckpoint().ToString());
			}
		}
		catch ( Exception e ) {
			GameUtils.LogExceptionWithPrefix(e);
		}
	}

	/// <summary>
	/// Performs the same lookup as GetDisplayIndex, with the same out-of-range behaviour.
	/// </summary>
	private int GetDisplayIndexAlt( int i ) {
		return this.DisplayIndices[i];
	}

	private void OnChoiceOneClicked() {
		// Stores option 0 as the chosen index before dispatching, so handlers reading the
		// checkpoint see this choice.
		this.ChoiceData.OnCheckpointReached(0);
		EventDispatcher.Instance.Dispatch("KKK", 1630.0f);
	}

	private void SelectStoryChoice() {
		// This is the handler wired to the button for option index 3. It stores 3 and dispatches
		// the choice click event with no delay.
		this.ChoiceData.OnCheckpointReached(3);
		EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0.0f);
	}
}
