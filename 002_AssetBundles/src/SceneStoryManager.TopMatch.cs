/*
 * Turns profile data rows and story variables into lounge card progress and top-match rankings,
 * and drives several reading-screen actions: opening the avatar viewer, showing a non-rewarded ad,
 * retrying a failed story download and clearing lounge, choice and rating state. The data methods
 * read rows from AssetsManager.Instance2.profileDataAsset, keep only those whose "ant" equals
 * anthology.header.index and test int variables through StoryVariables. BuildLoungeProgressSummary
 * returns a string, while UpdateTopMatchData writes relevance, clickable, progression and
 * improvement straight into storyProgress.Body.topMatch. RetryStoryDownload and
 * ContinueAfterFadeOut both call ResetLoadingAndHidePopup and clear IsChapterLoadPending first,
 * and ContinueAfterFadeOut passes control to OnAvatarClickPart2 through the fader callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using SimpleJSON;

public partial class SceneStoryManager : MonoBehaviour
{
	/// <summary>
	/// Builds one "sprite:unlocked:progress:lockedFlag;" entry per distinct lounge sprite, in the
	/// order each sprite first appears. It returns an empty string when the profile asset or its
	/// rows are missing.
	/// </summary>
	private string BuildLoungeProgressSummary()
	{
		string outp = "";
		if(null == AssetsManager.Instance2.profileDataAsset)
		{
			return outp;
		}
		JSONArray rows = AssetsManager.Instance2.profileDataAsset.GetAnthologyEntriesByAnt(anthology.header.index);
		if(null == rows)
		{
			return outp;
		}
		// Four parallel lists share one index per sprite, so they must always be appended and
		// updated together.
		List<string> srts = new List<string>();
		List<int> valuesp = new List<int>();
		List<int> maxesph = new List<int>();
		List<int> unlockedps = new List<int>();
		for(int i=0; i<rows.Count; i++)
		{
			try
			{
				JSONObject row = rows[i].AsObject;
				// Rows of other anthologies are skipped even though the rows were already
				// requested for this anthology index.
				if(row["ant"].AsInt != anthology.header.index)
				{
					continue;
				}
				string variable = ((string)row["var"]).Replace(" ", "");
				string pmax = ((string)row["max"]).Replace(" ", "");
				// A row needs both a variable name and a max value; spaces are stripped first, so
				// a value of only spaces counts as empty.
				if(variable.Length == 0 || pmax.Length == 0)
				{
					continue;
				}
				string sprite = "";
				if(null != row["sprite"])
				{
					sprite = ((string)row["sprite"]).Replace(" ", "");
				}
				// Rows whose sprite fails LoungeSnapshotSpriteUsable never reach the output, and
				// neither does an empty sprite if that check rejects it.
				if(!LoungeSnapshotSpriteUsable(sprite))
				{
					continue;
				}
				bool unlocked = true;
				// When IsPromoBlockedE is true, a row with "acb" set to 0 is locked no matter what
				// its condition variable holds.
				if(ShopOfferRules.IsPromoBlockedE() && row["acb"] != null && row["acb"].AsInt == 0)
				{
					unlocked = false;
				}
				string varCon = (row["varCondition"] != null) ? ((string)row["varCondition"]).Replace(" ", "") : "";
				if(unlocked && varCon.Length > 0)
				{
					int varConWanted = 0;
					// An unlock condition passes only if the variable is an int variable, the
					// wanted value parses, and the current value equals it exactly; any failure
					// locks the card.
					unlocked = StoryVariables.IsIntVariable(varCon) && row["varConditionValue"] != null && int.TryParse(((string)row["varConditionValue"]).Replace(" ", ""), out varConWanted) && StoryVariables.GetIntOrZero(varCon) == varConWanted;
				}
				int valuep = 0;
				int pmaxInt = 0;
				// Progress is a whole percentage clamped to 0..100, and stays 0 when max does not
				// parse, is not positive, or the variable is not an int variable. For example, a
				// value of 30 with max 120 gives 100*30/120 = 25.
				if(int.TryParse(pmax, out pmaxInt) && pmaxInt > 0 && StoryVariables.IsIntVariable(variable))
				{
					valuep = System.Math.Clamp( (int)(100.0F*StoryVariables.GetIntOrZero(variable)/pmaxInt), 0, 100 );
				}
				int unlockedp = 0;
				string varConLocked = (row["varConditionLocked"] != null) ? ((string)row["varConditionLocked"]).Replace(" ", "") : "";
				// The fourth field is 1 only when the locked-condition variable exists and equals
				// its wanted value; otherwise it stays 0.
				if(varConLocked.Length > 0 && StoryVariables.IsIntVariable(varConLocked))
				{
					int varConmLockedWanted = 0;
					if(row["varConditionLockedValue"] != null && int.TryParse(((string)row["varConditionLockedValue"]).Replace(" ", ""), out varConmLockedWanted) && StoryVariables.GetIntOrZero(varConLocked) == varConmLockedWanted)
					{
						unlockedp = 1;
					}
				}
				int unlockedOutputRow = 0;
				if(unlocked)
				{
					unlockedOutputRow = 1;
				}
				// The first row for a sprite creates its entry; later rows with the same sprite
				// are merged into that entry.
				int foundIndex = srts.IndexOf(sprite);
				if(foundIndex < 0)
				{
					srts.Add(sprite);
					valuesp.Add(unlockedOutputRow);
					maxesph.Add(valuep);
					unlockedps.Add(unlockedp);
				}
				else
				{
					// if any matching row is unlocked then the card is unlocked
					if(unlockedOutputRow > valuesp[foundIndex])
					{
						valuesp[foundIndex] = unlockedOutputRow;
						// maxp shows the best unlock progression achieved between the rows related to the same lounge sprite
						maxesph[foundIndex] = valuep;
					}
					else if(unlockedOutputRow == valuesp[foundIndex] && valuep > maxesph[foundIndex])
					{
						// maxp shows the best unlock progression achieved between the rows related to the same lounge sprite
						maxesph[foundIndex] = valuep;
					}
					// The locked flag is an OR over every row sharing the sprite.
					if(unlockedp == 1)
					{
						unlockedps[foundIndex] = 1;
					}
				}
			}
			catch(Exception e)
			{
				// A malformed row is logged and skipped, so one bad row does not drop the rest of
				// the summary.
				GameUtils.LogException3(e);
				continue;
			}
		}
		for(int i=0; i<srts.Count; i++)
		{
			// Example: sprite "a" unlocked at 25% with the locked flag off produces "a:1:25:0;".
			outp = outp + srts[i] + ":" + valuesp[i].ToString() + ":" + maxesph[i].ToString() + ":" + unlockedps[i].ToString() + ";";
		}
		return outp;
	}

	private void ClearPendingLoungeCharacter()
	{
		// Passed to the download-failure popup as its close action in RetryStoryDownload.
		SceneLoungeManager.SetPendingLoungeCharacter(null);
	}

	public void CheckRemoveAdsOffer()
	{
		// Advances the last overlay entry only when the top step is an environmentMove and the
		// last step's environment set is in the showRemoveAdsOffer phase.
		if(ScreenOverlay.PeekTopStep().GetStep().Type == CutsceneStep.CommandType.environmentMove && ScreenOverlay.PeekLastStep().GetEnvironmentSet().CurrentPhase == StoryStepEnvironmentSet.EnvironmentSetPhase.showRemoveAdsOffer)
		{
			ScreenOverlay.GetLastEntry2().Advance(1114f, 0);
		}
	}

	private void ResetLoungeState()
	{
		// Clears the overflow choices and, if a lounge history request was still awaited, stops
		// waiting, hides the connecting animation and shows the backend error popup.
		loungePremiumChoicesHistoryState = 3;
		LoungeOverflowChoices.Clear();
		if (awaitingLoungeHistory)
		{
			awaitingLoungeHistory = false;
			CommonUserInterface.Instance.HideConnectingAnimation();
			ShowBackendErrorPopup2();
		}
	}

	private void BeginStoryLoad()
	{
		// Both flags are set before ProcessPremiumChoice so that it runs with them already in
		// place.
		isAdPending = true;
		isLoadingStory = false;
		ProcessPremiumChoice();
	}

	/// <summary>
	/// Keeps in ChoiceHistory only entries whose Label equals entry and hands every other entry to
	/// DestroyStoryChatsRoutine. A null or empty entry sends all entries to the coroutine and
	/// leaves ChoiceHistory empty.
	/// </summary>
	private void FlushDialogueFor(string entry)
	{
		List<BundleViewHolder> skinsBodiesFiltered = new List<BundleViewHolder>();
		List<BundleViewHolder> removedBody = new List<BundleViewHolder>();
		for(int i=0; i<ChoiceHistory.Count; i++)
		{
			if(
				entry == null
				||
				entry.Length == 0
				||
				entry.Length > 0 && !ChoiceHistory[i].Label.Equals(entry)
			)
			{
				skinsBodiesFiltered.Add(ChoiceHistory[i]);
			}
			else
			{
				removedBody.Add(ChoiceHistory[i]);
			}
		}
		ChoiceHistory = removedBody;
		StartCoroutine( DestroyStoryChatsRoutine(skinsBodiesFiltered) );
	}

	/// <summary>
	/// Applies one state to both readers; either manager may be null and is then skipped.
	/// </summary>
	private void SetFastForwardAndAutoReader(bool state)
	{
		if(null != fastForwardManager)
		{
		    fastForwardManager.SetState(state);
		}
		if(null != autoReaderManager)
		{
			autoReaderManager.SetState(state);
		}
	}

	public void ShowNotEnoughEnergyPopup()
	{
		// Initializes the purchase manager before the fade so it is started by the time the
		// get-more callback runs.
		PurchaseManagerBridge.GetInstanceOrFind().GetUnityPurchaseManager().Initialize();
		CommonUserInterface.Instance.GetFader().FadeIn(OnPopupNotEnoughEnergyOrHardCurrencyGetMore2);
	}

	private void RunPendingStoryStep()
	{
		QueueChapterDownloads();
	}

	/// <summary>
	/// Recomputes relevance (0 or 1), clickable, progression and improvement for each saved top
	/// match whose index is not negative. A match that fails any check, or throws, gets relevance 0
	/// and is skipped.
	/// </summary>
	public void UpdateTopMatchData()
    {
        if(null != storyProgress.Body.Effects && storyProgress.Body.Effects.Count > 0)
        {
			if(null==AssetsManager.Instance2.profileDataAsset)
			{
				return;
			}
			JSONArray rows = AssetsManager.Instance2.profileDataAsset.LoadTopMatchBalance();
			if(null == rows)
			{
				return;
			}
            for(int i=0; i<storyProgress.Body.Effects.Count; i++)
			{
				if(storyProgress.Body.Effects[i].index >= 0)
				{
					try
					{
						// The saved index points into the full, unfiltered row list, so the row's
						// anthology is checked against the current one.
						JSONObject row = rows[storyProgress.Body.Effects[i].index].AsObject;
						if(row["ant"].AsInt != anthology.header.index)
						{
							GameUtils.LogDebugIfEnabled("UpdateTopMatchData(): topMatchAnthology != currentAnthology.header.index");
							storyProgress.Body.Effects[i].relevance = 0;
							continue;
						}
						string variable = (string)row["var"];
						variable = variable.Replace(" ", "");
						string def = (string)row["max"];
						def = def.Replace(" ", "");
						if(variable.Length == 0 || def.Length == 0)
						{
							storyProgress.Body.Effects[i].relevance = 0;
							continue;
						}
						List<int> _mixListDc = GetActiveWardrobeMixList();
						bool _dcIsInMix;
						if (_mixListDc != null)
						{
							// With an active wardrobe mix list, a match counts when its skinIndex
							// is negative or is in the list; without one, it counts when it equals
							// the story's skinNormal or either value is negative.
							_dcIsInMix = storyProgress.Body.Effects[i].skinIndex < 0 || _mixListDc.Contains(storyProgress.Body.Effects[i].skinIndex);
						}
						else
						{
							_dcIsInMix = Account.Instance2.GetActiveStory2(-1).Body.Kind == storyProgress.Body.Effects[i].skinIndex || Account.Instance2.GetActiveStory2(-1).Body.Kind<0 || storyProgress.Body.Effects[i].skinIndex < 0;
						}
						if(!_dcIsInMix)
						{
							storyProgress.Body.Effects[i].relevance = 0;
							continue;
						}
						// The reader must have reached the match's chapter position; at exactly
						// minPos the first paragraph index must also be at least minPara.
						if(anthology.header.GetChapterPosition(Account.Instance2.GetActiveStory2(-1).Header.GetCurrentProgressIndex()) >= storyProgress.Body.Effects[i].minPos)
						{
							if(anthology.header.GetChapterPosition(Account.Instance2.GetActiveStory2(-1).Header.GetCurrentProgressIndex()) == storyProgress.Body.Effects[i].minPos && Account.Instance2.GetActiveStory2(-1).Header.Progress[0] < storyProgress.Body.Effects[i].minPara)
							{
								storyProgress.Body.Effects[i].relevance = 0;
								continue;
							}
						}
						else
						{
							storyProgress.Body.Effects[i].relevance = 0;
							continue;
						}
						// A match whose variable is not an int variable becomes relevant without
						// any progress update, then takes part in the same duplicate pass used
						// below.
						if(!StoryVariables.IsIntVariable(variable))
						{
							storyProgress.Body.Effects[i].relevance = 1;
							try
							{
								for(int j=0; j<storyProgress.Body.Effects.Count; j++)
								{
									// Two relevant matches with equal GetLocal keys keep only the
									// one with the higher previousProgression, the earlier-checked
									// i winning a tie, and if either was clickable both become
									// clickable.
									if(i!=j && storyProgress.Body.Effects[i].relevance == 1 && storyProgress.Body.Effects[j].relevance == 1 && storyProgress.Body.Effects[i].GetLocal().Equals(storyProgress.Body.Effects[j].GetLocal()))
									{
										if(storyProgress.Body.Effects[i].previousProgression >= storyProgress.Body.Effects[j].previousProgression)
										{
											storyProgress.Body.Effects[j].relevance = 0;
										}
										else
										{
											storyProgress.Body.Effects[i].relevance = 0;
										}
										if(storyProgress.Body.Effects[i].clickable == 1 || storyProgress.Body.Effects[j].clickable == 1)
										{
											storyProgress.Body.Effects[i].clickable = storyProgress.Body.Effects[j].clickable = 1;
										}
									}
								}
							}
							catch(Exception e)
							{
								GameUtils.LogException3(e);
							}
							continue;
						}
						int max = row["max"].AsInt;
						float val = StoryVariables.GetIntOrZero(variable);
						// Progress is a percentage clamped to 0..100; for example a value of 50
						// with max 200 gives 25.
						storyProgress.Body.Effects[i].progression = (int)(100.0F*val/max);
						storyProgress.Body.Effects[i].progression = System.Math.Clamp(storyProgress.Body.Effects[i].progression, 0, 100);
						// improvement compares the new progression with previousProgression: 1 if
						// higher, -1 if lower, 0 if equal.
						if(storyProgress.Body.Effects[i].progression > storyProgress.Body.Effects[i].previousProgression)
						{
							storyProgress.Body.Effects[i].improvement = 1;
						}
						else if(storyProgress.Body.Effects[i].progression < storyProgress.Body.Effects[i].previousProgression)
						{
							storyProgress.Body.Effects[i].improvement = -1;
						}
						else
						{
							storyProgress.Body.Effects[i].improvement = 0;
						}
						string varCon = (row["varCondition"] != null) ? (string)row["varCondition"] : "";
						varCon = varCon.Replace(" ", "");
						int varConWanted = row["varConditionValue"].AsInt;
						string varConLocked = (row["varConditionLocked"] != null) ? (string)row["varConditionLocked"] : "";
						varConLocked = varConLocked.Replace(" ", "");
						int varConmLockedWanted = row["varConditionLockedValue"].AsInt;
						// An empty condition leaves the match relevant; otherwise the condition
						// must be an int variable equal to varConditionValue.
						if(varCon.Length > 0)
						{
							if(StoryVariables.IsIntVariable(varCon))
							{
								if(StoryVariables.GetIntOrZero(varCon) == varConWanted)
								{
									storyProgress.Body.Effects[i].relevance = 1;
								}
								else
								{
									storyProgress.Body.Effects[i].relevance = 0;
								}
							}
							else
							{
								storyProgress.Body.Effects[i].relevance = 0;
							}
						}
						else
						{
							storyProgress.Body.Effects[i].relevance = 1;
						}
						// clickable is 1 only when the locked-condition variable exists and
						// matches its wanted value; every other case resets it to 0.
						if(varConLocked.Length > 0 && StoryVariables.IsIntVariable(varConLocked))
						{
							if(StoryVariables.GetIntOrZero(varConLocked) == varConmLockedWanted)
							{
								storyProgress.Body.Effects[i].clickable = 1;
							}
							else
							{
								storyProgress.Body.Effects[i].clickable = 0;
							}
						}
						else
						{
							storyProgress.Body.Effects[i].clickable = 0;
						}
						try
						{
							// Runs the duplicate pass again because relevance and clickable may
							// have just changed for this match.
							for(int j=0; j<storyProgress.Body.Effects.Count; j++)
							{
								if(i!=j && storyProgress.Body.Effects[i].relevance == 1 && storyProgress.Body.Effects[j].relevance == 1 && storyProgress.Body.Effects[i].GetLocal().Equals(storyProgress.Body.Effects[j].GetLocal()))
								{
									if(storyProgress.Body.Effects[i].previousProgression >= storyProgress.Body.Effects[j].previousProgression)
									{
										storyProgress.Body.Effects[j].relevance = 0;
									}
									else
									{
										storyProgress.Body.Effects[i].relevance = 0;
									}
									if(storyProgress.Body.Effects[i].clickable == 1 || storyProgress.Body.Effects[j].clickable == 1)
									{
										storyProgress.Body.Effects[i].clickable = storyProgress.Body.Effects[j].clickable = 1;
									}
								}
							}
						}
						catch(Exception e)
						{
							GameUtils.LogException3(e);
						}
					}
					catch(Exception e)
					{
						// Any exception for this match marks it not relevant, so a bad row cannot
						// leave stale relevance behind.
						storyProgress.Body.Effects[i].relevance = 0;
						GameUtils.LogException3(e);
					}
				}
			}
        }
        else
        {
			GameUtils.LogDebugIfEnabled("UpdateTopMatchData(): currentStorySave.body.topMatch.Count == 0");
        }
    }

	/// <summary>
	/// Pauses the header events and hides canvases, then opens avatar manager 0 in one of four ways
	/// depending on the last overlay entry's avatar step, and finally calls FadeMusic.
	/// </summary>
	public void OnAvatarClickPart2()
	{
		if(null!=storyInterfaceHeaderManager)
		{
			storyInterfaceHeaderManager.PauseEvents();
		}
		DisableAllCanvases();
		HideOffscreenCharacterRender();
		// With no avatar step, video layers are paused and audio is paused only when
		// PauseVideoLayers returns true; cameras are then turned off and the viewer opens with no
		// body data.
		if (ScreenOverlay.GetLastEntry().GetAvatarLoadout() == null)
		{
			if (PauseVideoLayers())
			{
				PauseAllAudio2();
			}
			DeactivateAllCameras();
			AssetsManager.Instance2.GetSceneAvatarManager(0).Show(null, null, null, null, null, true, false, true, false);
		}
		else if (null == FindEnvironmentObject(ScreenOverlay.GetLastEntry().GetAvatarLoadout().environment))
		{
			AssetsManager.Instance2.GetSceneAvatarManager(0).Show(ScreenOverlay.GetLastEntry().GetAvatarLoadout().clothes2, ScreenOverlay.GetLastEntry().GetAvatarLoadout().hair2, ScreenOverlay.GetLastEntry().GetAvatarLoadout().trinkets, ScreenOverlay.GetLastEntry().GetAvatarLoadout().overlays, FindEnvironmentObject(ScreenOverlay.GetLastEntry().GetAvatarLoadout().environment), false, true, false, false);
		}
		else if (IsPostEnabled() && null != imageEffects)
		{
			imageEffects.ShowAllEffectsWithTag("blur");
			AssetsManager.Instance2.GetSceneAvatarManager(0).Show(ScreenOverlay.GetLastEntry().GetAvatarLoadout().clothes2, ScreenOverlay.GetLastEntry().GetAvatarLoadout().hair2, ScreenOverlay.GetLastEntry().GetAvatarLoadout().trinkets, ScreenOverlay.GetLastEntry().GetAvatarLoadout().overlays, FindEnvironmentObject(ScreenOverlay.GetLastEntry().GetAvatarLoadout().environment), false, true, false, false);
		}
		else
		{
			AssetsManager.Instance2.GetSceneAvatarManager(0).Show(ScreenOverlay.GetLastEntry().GetAvatarLoadout().clothes2, ScreenOverlay.GetLastEntry().GetAvatarLoadout().hair2, ScreenOverlay.GetLastEntry().GetAvatarLoadout().trinkets, ScreenOverlay.GetLastEntry().GetAvatarLoadout().overlays, FindEnvironmentObject(ScreenOverlay.GetLastEntry().GetAvatarLoadout().environment), false, true, false, true);
		}
        AudioManager.SharedInstance.FadeMusic(1.0f, 1.0f);
	}

	/// <summary>
	/// Returns true only for a non-empty tag whose resolved key is in purchasedCustomItemsList,
	/// with IsLngfeEnabled on and the item available for the current client platform; any exception
	/// returns false.
	/// </summary>
	bool IsSkinUnlocked(string tag)
	{
		try
		{
			if(tag == null || tag.Length == 0)
			{
				return false;
			}
			// the tag may be a shop index; it is resolved to the item's unique key
			string tagResolved = tag;
			int tagIdx = -1;
			// A numeric tag with no matching option row for the on-screen anthology returns false
			// rather than being compared as text.
			if(int.TryParse(tag, out tagIdx))
			{
				ShopOfferRules mapRow = AssetsManager.Instance2.lobbyDataAsset.GetDataFileManager().FindOption(tagIdx, LoungeDataLoader.GetAnthologyIndexOnScreen());
				if(mapRow == null)
				{
					GameUtils.LogDebugIfEnabled("[Lounge] $SKINAPPLIED: no mapping row with shop index " + tagIdx.ToString() + " - false");
					return false;
				}
				tagResolved = mapRow.Label;
			}
			bool tagExists=false;
			for(int i=0; i<Account.Instance2.GetActiveStory2(-1).Body.LobbyAssetIds.Count; i++)
			{
				if( tagResolved.Equals(Account.Instance2.GetActiveStory2(-1).Body.LobbyAssetIds[i]) )
				{
					tagExists = true;
					break;
				}
			}
			return ( tagExists && GameBalance.Instance.IsLngfeEnabled() && AssetsManager.Instance2.lobbyDataAsset.GetDataFileManager().IsShopCustomItemAvailableForCurrentClientPlatform(tagResolved, LoungeDataLoader.GetAnthologyIndexOnScreen()) );
		}
		catch(Exception e)
		{
			GameUtils.LogException3(e);
			return false;
		}
	}

	private void HandleSettingsInput()
	{
		// Input is ignored when the header manager is missing, cannot interact, or is paused.
		if(null != storyInterfaceHeaderManager && storyInterfaceHeaderManager.CanInteract())
		{
			if(storyInterfaceHeaderManager.IsPaused())
			{
				return;
			}
			OnSettingsClick();
		}
	}

	private void RetryStoryDownload()
	{
		ResetLoadingAndHidePopup();
		IsChapterLoadPending = false;
		// currentStoryStep counts retries; once it reaches AppConfig.PageSize it is reset to 0,
		// the failure is logged to analytics and a popup offers a retry through
		// HandleLoungeRequest.
		currentStoryStep++;
		if(currentStoryStep >= AppConfig.PageSize)
		{
			currentStoryStep = 0;
			FirebaseAnalyticsManager.Instance.LogEvent( false, TelemetryEventCode.cdnActiv.ToString(), ClientEventCode.dldFail.ToString(), AnalyticsEventId.cdnStyToLng.ToString(), false, false );
			CommonUserInterface.Instance.HideConnectingAnimation();
			CommonUserInterface.Instance.ShowGenericPopupOneOverrideWithCloseOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("cdnerror"), LocalizationManager2.Instance.GetLocalizedText("retry"), HandleLoungeRequest, ClearPendingLoungeCharacter, UiScreenId.popupCdnDownloadFailed, 0f, 28 );
		}
		else
		{
			// Below the limit the story load starts again at once with no popup.
			StartCoroutine( RunStoryLoader() );
		}
	}

	private void RefreshStoryView()
	{
		DisableAllCanvases();
		DeactivateAllCameras();
		HideOffscreenCharacterRender();
	}

	private void ContinueAfterFadeOut()
	{
		ResetLoadingAndHidePopup();
		IsChapterLoadPending = false;
		CommonUserInterface.GetOrFindInstance().HideConnectingAnimation();
		// OnAvatarClickPart2 runs as the fade-out callback, after the loading state has been
		// cleared.
		CommonUserInterface.GetOrFindInstance().GetFader().FadeOut(OnAvatarClickPart2);
		ResetTransitionCounters();
	}

	public void OnReadyToWatchIntrusiveAd() {
		if(AdsManagerLP.Instance.IsReadyNonRewarded())
		{
			// The same success callback handles all three outcomes, so the story resumes whether
			// the ad succeeds or not.
			AdsManagerLP.Instance.ShowAdNonRewarded(SceneStoryManager.onStoryAdsProviderAdSuccess,SceneStoryManager.onStoryAdsProviderAdSuccess,SceneStoryManager.onStoryAdsProviderAdSuccess);
		}else{
			// When no ad is ready the success event is still dispatched after a short delay, so
			// the flow continues.
			EventDispatcher.Instance.Dispatch(SceneStoryManager.onStoryAdsProviderAdSuccess,0.1f);
		}
		// SeasonRank and intrusiveAdDelayCounter are reset on both paths.
		Account.Instance2.SeasonRank = 0;
		intrusiveAdDelayCounter = 0;
	}

	/// <summary>
	/// Returns the first on-screen choice whose NonPlayerCharacterManager matches entry and
	/// entrySkins, or null if none does; each Target is expected to have that component.
	/// </summary>
	BundleViewHolder FindNonPlayerCharacter(string entry, List<string> entrySkins)
	{
		for(int i=0; i<ChoicesOnScreen.Count; i++)
		{
			if( ChoicesOnScreen[i].Target.GetComponent<NonPlayerCharacterManager>().IsEqual(entry, entrySkins) )
			{
				return ChoicesOnScreen[i];
			}
		}
		return null;
	}

	private void ClearStarRatingSelection()
	{
		// Clears the stars before advancing the last overlay entry.
		StarRatingSelector.SelectNoStars();
		ScreenOverlay.GetLastEntry().Advance(0f, 1);
	}

	private void ApplyEnvironmentAmbient()
	{
		// Stores the ambient name in the active story body before playing it.
		Account.Instance2.GetActiveStory2(-1).Body.AudioTrack = EventDispatcher.Instance.GetStringData();
		AudioManager.SharedInstance.PlayAmbient(Account.Instance2.GetActiveStory2(-1).Body.AudioTrack, 1.5f);
	}

}
