/*
 * Ranks the lobby's anthologies, builds the per-filter anthology lists and runs a few lobby
 * transitions. UpdateAnthologiesPropertiesV2 resets arrays indexed by anthology header.index and
 * fills progress percents. It then hands out ascending display slots from several sources in a
 * fixed priority, rewriting the hint state of each suggested entry, and the index given slot 0
 * becomes focusedAnthologyIndex. CollectFilteredAnthologies restores anthologyStates from
 * baseHintStates, builds a candidate order for the filter and keeps the indices that match it;
 * GetFavoriteCollections wraps that result in a card. The remaining methods chain fades, popups
 * and coroutines, and move story environment objects into the lobby's own lists before their
 * managers are destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine.Events;

public partial class SceneLobbyManager2 : MonoBehaviour
{
	/// <summary>
	/// Produces anthologyDisplayOrder, where -1 means unranked and 0, 1, 2… give the lobby order.
	/// With bShowNewAnthologies only the DrawNextIds ranking runs, and the method returns before
	/// focusedAnthologyIndex or returnedFromStory is touched. With bJustFromStory the counter and
	/// lastUnlockedAnthologyIndex are kept, so that anthology can be placed first again.
	/// </summary>
	public void UpdateAnthologiesPropertiesV2(bool bShowNewAnthologies = false, bool bJustFromStory = false)
	{
		if (!bJustFromStory)
		{
			anthologyPropertiesInitializationCounter++;
			lastUnlockedAnthologyIndex = -1;
		}
		// All arrays hold 81 entries and are indexed by header.index, so every loaded index must
		// lie in 0..80. An index outside that range throws, the outer catch logs it, and every
		// later step is skipped for that call.
		anthologyDisplayOrder = new int[81];
		anthologyCompletionPercents = new int[81];
		anthologyProgressPercents = new int[81];
		for (int y = 0; y < anthologyDisplayOrder.Length; y++)
		{
			// The chained assignment zeroes both percent arrays. The -1 marks "not yet placed":
			// every later step checks for a negative slot before placing, so each index gets at
			// most one slot.
			anthologyProgressPercents[y] = (anthologyCompletionPercents[y] = 0);
			anthologyDisplayOrder[y] = -1;
		}
		try
		{
			for (int i = 0; i < AssetsManager.Instance2.anthologyAssets.Count; i++)
			{
				// Both percent arrays receive the same GetAnthologyProgressPercent value for every
				// loaded anthology; indices with no loaded asset stay 0.
				anthologyProgressPercents[AssetsManager.Instance2.anthologyAssets[i].header.index] = (anthologyCompletionPercents[AssetsManager.Instance2.anthologyAssets[i].header.index] = GetAnthologyProgressPercent(AssetsManager.Instance2.anthologyAssets[i].header.index));
			}
			// Collects the linked record ids of the anthologies placed below. The excluded,
			// recency and reward steps skip any id already in it, so records linked to a placed
			// anthology are not also suggested.
			List<int> list = new List<int>();
			// The hint states read and rewritten below are those present after this call, so it
			// has to stay ahead of every ranking step.
			UpdateAnthologiesHints();
			// num is the next free display slot; the first anthology placed gets slot 0.
			int num = 0;
			if (bShowNewAnthologies)
			{
				// Ids are ranked in the order DrawNextIds returns them, skipping ids already
				// placed and ids with no loaded asset. Example: [7, 3, 7] with assets for both
				// gives 7 slot 0 and 3 slot 1, and the second 7 is skipped.
				List<int> list2 = Account.Instance2.DrawNextIds(focusedAnthologyIndex);
				for (int j = 0; j < list2.Count; j++)
				{
					if (anthologyDisplayOrder[list2[j]] >= 0)
					{
						continue;
					}
					for (int k = 0; k < AssetsManager.Instance2.anthologyAssets.Count; k++)
					{
						if (AssetsManager.Instance2.anthologyAssets[k].header.index == list2[j])
						{
							anthologyDisplayOrder[list2[j]] = num;
							// The same mapping is used by the excluded, recency and reward steps.
							// Completed becomes play-again and continue-playing becomes try-again.
							// In-development, hiatus and discontinued are left as they are, and
							// anything else becomes suggested.
							if (anthologyHintStates[list2[j]] == StoryHintKind.hintCompleted)
							{
								anthologyHintStates[list2[j]] = StoryHintKind.hintPlayAgain;
							}
							else if (anthologyHintStates[list2[j]] == StoryHintKind.hintContinuePlaying)
							{
								anthologyHintStates[list2[j]] = StoryHintKind.hintTryAgain;
							}
							else if (anthologyHintStates[list2[j]] != StoryHintKind.hintInDevelopment && anthologyHintStates[list2[j]] != StoryHintKind.hintOnHiatus && anthologyHintStates[list2[j]] != StoryHintKind.hintDiscontinued)
							{
								anthologyHintStates[list2[j]] = StoryHintKind.hintSuggested;
							}
							num++;
							break;
						}
					}
				}
				return;
			}
			// Cleared here and set again at the end only if some anthology ends up in slot 0.
			focusedAnthologyIndex = -1;
			if (bJustFromStory)
			{
				// After returning from a story, the anthology unlocked on the previous full
				// refresh takes the first free slot, and its linked records are excluded from the
				// later steps.
				if (lastUnlockedAnthologyIndex >= 0 && anthologyDisplayOrder[lastUnlockedAnthologyIndex] < 0)
				{
					anthologyDisplayOrder[lastUnlockedAnthologyIndex] = num;
					num++;
					if (RecordRegistry.HasAnyRecords())
					{
						list.AddRange(RecordRegistry.GetLinkedRecordIdsOrdered(lastUnlockedAnthologyIndex));
					}
				}
			}
			else if (!isFocusActive && !returnedFromStory && Account.Instance2.GetDaysSinceInstall() >= AppConfig.WeekDays)
			{
				// This branch runs only when focus is off, the lobby was not just reached from a
				// story, and install age is at least AppConfig.WeekDays. It takes the first loaded
				// anthology, in asset order, that is new, unplaced, complete for the account, has
				// a record and passes CanAddLimitedItem. That anthology is stored as recent and
				// last unlocked; the break limits this to one per refresh.
				for (int l = 0; l < AssetsManager.Instance2.anthologyAssets.Count; l++)
				{
					AnthologyScore anthologyRoaming = RecordRegistry.GetRecordDescriptionOrLog(AssetsManager.Instance2.anthologyAssets[l].header.index);
					if (anthologyHintStates[AssetsManager.Instance2.anthologyAssets[l].header.index] == StoryHintKind.hintNewStory && anthologyDisplayOrder[AssetsManager.Instance2.anthologyAssets[l].header.index] < 0 && Account.Instance2.IsAnthologyComplete(AssetsManager.Instance2.anthologyAssets[l].header) && anthologyRoaming != null && Account.Instance2.CanAddLimitedItem(AssetsManager.Instance2.anthologyAssets[l].header.index, anthologyRoaming))
					{
						anthologyDisplayOrder[AssetsManager.Instance2.anthologyAssets[l].header.index] = num;
						num++;
						Account.Instance2.AddRecentId(AssetsManager.Instance2.anthologyAssets[l].header.index);
						lastUnlockedAnthologyIndex = AssetsManager.Instance2.anthologyAssets[l].header.index;
						if (RecordRegistry.HasAnyRecords())
						{
							list.AddRange(RecordRegistry.GetLinkedRecordIdsOrdered(AssetsManager.Instance2.anthologyAssets[l].header.index));
						}
						break;
					}
				}
			}
			// Reset on every call that gets past the early return, so the gate above is skipped
			// for only one refresh.
			returnedFromStory = false;
			try
			{
				// The anthology of the current story is placed next. Its own try keeps a failure
				// here from skipping the favourites and the later steps.
				if (Account.Instance2.CurrentStoryIndex >= 0)
				{
					AssetAnthology assetAnthology = AssetLookup.GetAnthologyByStoryUnsafe(Account.Instance2.CurrentStoryIndex, false);
					if (null != assetAnthology)
					{
						if (anthologyDisplayOrder[assetAnthology.header.index] < 0)
						{
							anthologyDisplayOrder[assetAnthology.header.index] = num;
							num++;
						}
					}
				}
			}
			catch (Exception ex)
			{
				GameUtils.LogDebugIfOn("SceneLobbyManager.UpdateAnthologiesHints() - exception when adding anthology based on Account.Instance.activeStoryLobby:" + ex.ToString());
			}
			try
			{
				// Favourites are placed only while their completion is below 100, in FavoriteIds
				// order.
				for (int m = 0; m < Account.Instance2.FavoriteIds.Count; m++)
				{
					AssetAnthology assetAnthology2 = AssetLookup.GetAnthologyByStoryUnsafe(Account.Instance2.FavoriteIds[m], false);
					if (!(null == assetAnthology2) && anthologyDisplayOrder[assetAnthology2.header.index] < 0 && anthologyCompletionPercents[assetAnthology2.header.index] < 100)
					{
						anthologyDisplayOrder[assetAnthology2.header.index] = num;
						num++;
					}
				}
			}
			catch (Exception ex)
			{
				GameUtils.LogDebugIfOn("SceneLobbyManager.UpdateAnthologiesHints() - exception when adding anthology based on (add last 3 played anthologies):" + ex.ToString());
			}
			// Quota for the excluded-id step: the slots left up to 6, but never fewer than 2.
			// Example: num = 5 gives 1, which is raised to 2, so the total can reach 7.
			int num2 = 6 - num;
			if (num2 < 2)
			{
				num2 = 2;
			}
			// Ids are taken in list order. An id is skipped if it has no loaded asset, is in the
			// linked list, is already placed, or is new by hint or by icon. Each placement spends
			// one unit of quota.
			List<int> aIDsByRelationRankToProfile = Account.Instance2.GetExcludedIds();
			for (int num3 = 0; num3 < aIDsByRelationRankToProfile.Count; num3++)
			{
				// The asset loop only finds the asset whose index equals the current id; every
				// other asset hits the continue.
				foreach (AssetAnthology anthologyAsset in AssetsManager.Instance2.anthologyAssets)
				{
					if (aIDsByRelationRankToProfile[num3] != anthologyAsset.header.index || list.Contains(aIDsByRelationRankToProfile[num3]) || anthologyDisplayOrder[aIDsByRelationRankToProfile[num3]] >= 0 || anthologyHintStates[aIDsByRelationRankToProfile[num3]] == StoryHintKind.hintNewStory || anthologyIcons[aIDsByRelationRankToProfile[num3]] == StoryHintKind.hintNewStory)
					{
						continue;
					}
					if (anthologyHintStates[aIDsByRelationRankToProfile[num3]] == StoryHintKind.hintCompleted)
					{
						anthologyHintStates[aIDsByRelationRankToProfile[num3]] = StoryHintKind.hintPlayAgain;
					}
					else if (anthologyHintStates[aIDsByRelationRankToProfile[num3]] == StoryHintKind.hintContinuePlaying)
					{
						anthologyHintStates[aIDsByRelationRankToProfile[num3]] = StoryHintKind.hintTryAgain;
					}
					else if (anthologyHintStates[aIDsByRelationRankToProfile[num3]] != StoryHintKind.hintInDevelopment && anthologyHintStates[aIDsByRelationRankToProfile[num3]] != StoryHintKind.hintOnHiatus && anthologyHintStates[aIDsByRelationRankToProfile[num3]] != StoryHintKind.hintDiscontinued)
					{
						anthologyHintStates[aIDsByRelationRankToProfile[num3]] = StoryHintKind.hintSuggested;
					}
					anthologyDisplayOrder[aIDsByRelationRankToProfile[num3]] = num;
					num++;
					if (RecordRegistry.HasAnyRecords())
					{
						list.AddRange(RecordRegistry.GetLinkedRecordIdsOrdered(aIDsByRelationRankToProfile[num3]));
					}
					num2--;
					if (num2 <= 0)
					{
						break;
					}
				}
				// Ends the outer loop too once the quota is spent, since the inner break leaves
				// only the asset loop.
				if (num2 <= 0)
				{
					break;
				}
			}
			// The quota is recomputed from the slots now used. Example: num = 3 gives 3 recency
			// slots.
			num2 = 6 - num;
			if (num2 < 2)
			{
				num2 = 2;
			}
			// The recency step applies the same skips, except that new anthologies are allowed
			// here.
			List<int> aIDsByRecency = Account.Instance2.GetAnthologyIndices();
			for (int num4 = 0; num4 < aIDsByRecency.Count; num4++)
			{
				foreach (AssetAnthology anthologyAsset2 in AssetsManager.Instance2.anthologyAssets)
				{
					if (aIDsByRecency[num4] != anthologyAsset2.header.index || list.Contains(aIDsByRecency[num4]) || anthologyDisplayOrder[aIDsByRecency[num4]] >= 0)
					{
						continue;
					}
					if (anthologyHintStates[aIDsByRecency[num4]] == StoryHintKind.hintCompleted)
					{
						anthologyHintStates[aIDsByRecency[num4]] = StoryHintKind.hintPlayAgain;
					}
					else if (anthologyHintStates[aIDsByRecency[num4]] == StoryHintKind.hintContinuePlaying)
					{
						anthologyHintStates[aIDsByRecency[num4]] = StoryHintKind.hintTryAgain;
					}
					else if (anthologyHintStates[aIDsByRecency[num4]] != StoryHintKind.hintInDevelopment && anthologyHintStates[aIDsByRecency[num4]] != StoryHintKind.hintOnHiatus && anthologyHintStates[aIDsByRecency[num4]] != StoryHintKind.hintDiscontinued)
					{
						anthologyHintStates[aIDsByRecency[num4]] = StoryHintKind.hintSuggested;
					}
					anthologyDisplayOrder[aIDsByRecency[num4]] = num;
					num++;
					if (RecordRegistry.HasAnyRecords())
					{
						list.AddRange(RecordRegistry.GetLinkedRecordIdsOrdered(aIDsByRecency[num4]));
					}
					num2--;
					if (num2 <= 0)
					{
						break;
					}
				}
				if (num2 <= 0)
				{
					break;
				}
			}
			// The reward step keeps a minimum of 1 rather than 2, so after a full top row it adds
			// at most one more.
			num2 = 6 - num;
			if (num2 < 1)
			{
				num2 = 1;
			}
			List<int> qualityScoreAIDs = Account.Instance2.GetRewardIds();
			for (int num5 = 0; num5 < qualityScoreAIDs.Count; num5++)
			{
				foreach (AssetAnthology anthologyAsset3 in AssetsManager.Instance2.anthologyAssets)
				{
					if (qualityScoreAIDs[num5] != anthologyAsset3.header.index || list.Contains(qualityScoreAIDs[num5]) || anthologyDisplayOrder[qualityScoreAIDs[num5]] >= 0)
					{
						continue;
					}
					if (anthologyHintStates[qualityScoreAIDs[num5]] == StoryHintKind.hintCompleted)
					{
						anthologyHintStates[qualityScoreAIDs[num5]] = StoryHintKind.hintPlayAgain;
					}
					else if (anthologyHintStates[qualityScoreAIDs[num5]] == StoryHintKind.hintContinuePlaying)
					{
						anthologyHintStates[qualityScoreAIDs[num5]] = StoryHintKind.hintTryAgain;
					}
					else if (anthologyHintStates[qualityScoreAIDs[num5]] != StoryHintKind.hintInDevelopment && anthologyHintStates[qualityScoreAIDs[num5]] != StoryHintKind.hintOnHiatus && anthologyHintStates[qualityScoreAIDs[num5]] != StoryHintKind.hintDiscontinued)
					{
						anthologyHintStates[qualityScoreAIDs[num5]] = StoryHintKind.hintSuggested;
					}
					anthologyDisplayOrder[qualityScoreAIDs[num5]] = num;
					num++;
					if (RecordRegistry.HasAnyRecords())
					{
						list.AddRange(RecordRegistry.GetLinkedRecordIdsOrdered(qualityScoreAIDs[num5]));
					}
					num2--;
					if (num2 <= 0)
					{
						break;
					}
				}
				if (num2 <= 0)
				{
					break;
				}
			}
			try
			{
				// Fallback when fewer than three are placed. For SortIndex 0, 1 and 2 in turn, the
				// first unplaced loaded anthology whose record has that SortIndex is placed. That
				// can be up to three more even if num reaches 3 partway. In this step
				// hintInDevelopment maps to try-again.
				if (num < 3)
				{
					for (int num6 = 0; num6 < 3; num6++)
					{
						for (int num7 = 0; num7 < AssetsManager.Instance2.anthologyAssets.Count; num7++)
						{
							AnthologyScore anthologyRoaming2 = RecordRegistry.GetRecordDescriptionOrLog(AssetsManager.Instance2.anthologyAssets[num7].header.index);
							if (anthologyRoaming2 != null && anthologyRoaming2.SortIndex == num6 && anthologyDisplayOrder[AssetsManager.Instance2.anthologyAssets[num7].header.index] < 0)
							{
								if (anthologyHintStates[AssetsManager.Instance2.anthologyAssets[num7].header.index] == StoryHintKind.hintCompleted)
								{
									anthologyHintStates[AssetsManager.Instance2.anthologyAssets[num7].header.index] = StoryHintKind.hintPlayAgain;
								}
								else if (anthologyHintStates[AssetsManager.Instance2.anthologyAssets[num7].header.index] == StoryHintKind.hintContinuePlaying || anthologyHintStates[AssetsManager.Instance2.anthologyAssets[num7].header.index] == StoryHintKind.hintInDevelopment)
								{
									anthologyHintStates[AssetsManager.Instance2.anthologyAssets[num7].header.index] = StoryHintKind.hintTryAgain;
								}
								else if (anthologyHintStates[AssetsManager.Instance2.anthologyAssets[num7].header.index] != StoryHintKind.hintInDevelopment && anthologyHintStates[AssetsManager.Instance2.anthologyAssets[num7].header.index] != StoryHintKind.hintOnHiatus && anthologyHintStates[AssetsManager.Instance2.anthologyAssets[num7].header.index] != StoryHintKind.hintDiscontinued)
								{
									anthologyHintStates[AssetsManager.Instance2.anthologyAssets[num7].header.index] = StoryHintKind.hintSuggested;
								}
								anthologyDisplayOrder[AssetsManager.Instance2.anthologyAssets[num7].header.index] = num;
								num++;
								break;
							}
						}
					}
				}
				// The focused anthology is the one holding slot 0; if nothing was placed, it stays
				// -1.
				for (int num8 = 0; num8 < anthologyDisplayOrder.Length; num8++)
				{
					if (anthologyDisplayOrder[num8] == 0)
					{
						focusedAnthologyIndex = num8;
						break;
					}
				}
			}
			catch (Exception ex2)
			{
				// A failure in the fallback or the focus search still keeps every placement made
				// before it.
				GameUtils.LogDebugIfOn("SceneLobbyManager.UpdateAnthologiesHints() - exception" + ex2.ToString());
			}
		}
		catch (Exception ex3)
		{
			GameUtils.LogDebugIfOn("SceneLobbyManager.UpdateAnthologiesHints() - exception" + ex3.ToString());
		}
	}

	/// <summary>
	/// Uses a linear Contains check, so the list keeps first-seen order with no repeats.
	/// </summary>
	private void AddUniqueIndex(List<int> AIDsOnFillter, int aIndex)
	{
		if (!AIDsOnFillter.Contains(aIndex))
		{
			AIDsOnFillter.Add(aIndex);
		}
	}

	private void ShowDailyReturnRewardsPopup(string customMessage)
	{
		// The first button calls RefreshLobbyContent and the second calls OnOfferwallClosed. The
		// popup delay comes from the hide animation time of the daily rewards popup.
		CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("popupdailyreturnrewardstitle"), customMessage, LocalizationManager2.Instance.GetLocalizedText("popupdailyreturnrewardsbutton"), LocalizationManager2.Instance.GetLocalizedText("continue"), RefreshLobbyContent, OnOfferwallClosed, UiScreenId.popupDailyReturnRewardsCollected, dailyReturnRewardsManager.animatedPopupManager.GetHideAnimationTime(), 28);
	}

	/// <summary>
	/// Fading in hands control to OnAvatarClickPart2 when done. Particles are stopped and load
	/// counters reset before blockingPopupOpen is cleared.
	/// </summary>
	private void RevealLobby()
	{
		CommonUserInterface.Instance.HideConnectingAnimation();
		CommonUserInterface.Instance.GetFader().FadeIn(OnAvatarClickPart2);
		for (int i = 0; i < lobbyParticles.Count; i++)
		{
			// Unity's null comparison also skips particle systems whose objects have been
			// destroyed.
			if (null != lobbyParticles[i])
			{
				lobbyParticles[i].Stop();
			}
		}
		ResetLoadCounters();
		blockingPopupOpen = false;
	}

	/// <summary>
	/// Returns an empty list when no favourites match or when collecting them throws; otherwise it
	/// returns one card.
	/// </summary>
	private List<CardEntry> GetFavoriteCollections()
	{
		List<CardEntry> list = new List<CardEntry>();
		try
		{
			List<int> anthologyIdsOnCurrentFilter = CollectFilteredAnthologies(StoryFilter.filterFavorites);
			if (anthologyIdsOnCurrentFilter.Count > 0)
			{
				// The card's count is the number of favourite indices, and the full index list is
				// passed along with it.
				list.Add(CreateFilterItem(CoverFavoritesKey, anthologyIdsOnCurrentFilter.Count, 0, 0, "", FavoritesPatternKey, StoryFilter.filterFavorites, anthologyIdsOnCurrentFilter));
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
		return list;
	}

	private bool IsUnavailableHint(StoryHintKind ehintTypeID)
	{
		// Only in-development, discontinued and on-hiatus count as unavailable; every other kind
		// returns false.
		switch (ehintTypeID)
		{
		default:
			return false;
		case StoryHintKind.hintInDevelopment:
		case StoryHintKind.hintDiscontinued:
		case StoryHintKind.hintOnHiatus:
			return true;
		}
	}

	private IEnumerator LobbyLoadRoutine()
	{
		// The routine ends at once. The fade-out continues on its own, and its callback closes the
		// no-buttons popup and then calls HandlePlayClick.
		FaderManager fader = CommonUserInterface.Instance.GetFader();
		fader.FadeOut(OnFadeSwapCallbackScenePersistentManager);
		yield break;
	}

	private void OnFadeSwapCallbackScenePersistentManager()
	{
		CommonUserInterface.Instance.CloseNoButtonsPopup();
		HandlePlayClick();
	}

	private IEnumerator LoadAnthologySpriteRoutine(string spriteName, int anthologyIndex)
	{
		// The container is activated and one frame passes before the mask is set fully
		// transparent.
		anthologyHeaderMaskContainer.SetActive(value: true);
		yield return null;
		anthologyHeaderMask.color = new Color(1f, 1f, 1f, 0f);
		// The logo header shows the glow in place of the sprite. Otherwise the header is hidden
		// when the name is blank or LoadSprite returns null.
		if (IsContechLogoAnthologyHeader(anthologyIndex))
		{
			primaryGlow.gameObject.SetActive(value: true);
			header.gameObject.SetActive(value: false);
		}
		else
		{
			primaryGlow.gameObject.SetActive(value: false);
			if (string.IsNullOrWhiteSpace(spriteName))
			{
				header.gameObject.SetActive(value: false);
			}
			else
			{
				Sprite sprite = AssetsManager.Instance2.LoadSprite(spriteName);
				header.sprite = sprite;
				if (null == sprite)
				{
					header.gameObject.SetActive(value: false);
				}
				else
				{
					header.gameObject.SetActive(value: true);
				}
			}
		}
		// A new animator object is created on each run and given all six animators.
		new GameObject("SceneLobbyManagerAnimator").AddComponent<SceneLobbyManagerAnimator>().Animate(headerAnimator, tapIndicatorAnimator, logoAnimator, footerFavoriteHeartAnimator, footerSketchbooksHintAnimator, footerRewardsHintAnimator);
		yield return null;
		// Waiting one frame lets the header and animators settle before the screen fades out.
		CommonUserInterface.Instance.GetFader().FadeOut();
	}

	/// <summary>
	/// Returns anthology indices for the filter, in the order built by the filter-specific branch,
	/// with each index appearing at most once.
	/// </summary>
	private List<int> CollectFilteredAnthologies(StoryFilter filter)
	{
		List<int> list = new List<int>();
		List<AssetAnthology> completedList = new List<AssetAnthology>();
		List<AssetAnthology> unavailableList = new List<AssetAnthology>();
		List<AssetAnthology> newStoriesList = new List<AssetAnthology>();
		List<AssetAnthology> orderedList = new List<AssetAnthology>();
		List<AssetAnthology> otherList = new List<AssetAnthology>();
		// anthologyStates is restored from baseHintStates on every call, so rewrites from a
		// previous filter do not carry over.
		for (int n = 0; n < anthologyStates.Length; n++)
		{
			anthologyStates[n] = baseHintStates[n];
		}
		if (filter == StoryFilter.filterTopRated)
		{
			// Top-rated takes reserved ids in order, skips anthologies with the new icon and
			// applies the same hint rewrite as the lobby ranking. It stops at 21 entries when the
			// aspect is below the threshold, otherwise at 20.
			List<int> topRatedIds = Account.Instance2.GetReservedIds();
			for (int w = 0; w < topRatedIds.Count; w++)
			{
				foreach (AssetAnthology anthologyAsset in AssetsManager.Instance2.anthologyAssets)
				{
					if (topRatedIds[w] == anthologyAsset.header.index && anthologyIcons[anthologyAsset.header.index] != StoryHintKind.hintNewStory)
					{
						orderedList.Add(anthologyAsset);
						if (anthologyStates[topRatedIds[w]] == StoryHintKind.hintCompleted)
						{
							anthologyStates[topRatedIds[w]] = StoryHintKind.hintPlayAgain;
						}
						else if (anthologyStates[topRatedIds[w]] == StoryHintKind.hintContinuePlaying)
						{
							anthologyStates[topRatedIds[w]] = StoryHintKind.hintTryAgain;
						}
						else if (anthologyStates[topRatedIds[w]] != StoryHintKind.hintInDevelopment && anthologyStates[topRatedIds[w]] != StoryHintKind.hintOnHiatus && anthologyStates[topRatedIds[w]] != StoryHintKind.hintDiscontinued)
						{
							anthologyStates[topRatedIds[w]] = StoryHintKind.hintSuggested;
						}
						break;
					}
				}
				if ((DisplayTuning.IsAspectBelowThreshold() && orderedList.Count >= 21) || (!DisplayTuning.IsAspectBelowThreshold() && orderedList.Count >= 20))
				{
					break;
				}
			}
		}
		else if (filter == StoryFilter.filterMostPopular)
		{
			// Only the first EntryLimit filtered entries are used. Each is matched to the asset
			// whose header.index equals its Minimum.
			for (int y = 0; y < EntryLoader.FilteredEntries.Count; y++)
			{
				if (y >= EntryLoader.EntryLimit)
				{
					break;
				}
				foreach (AssetAnthology anthologyAsset2 in AssetsManager.Instance2.anthologyAssets)
				{
					if (anthologyAsset2.header.index == EntryLoader.FilteredEntries[y].Minimum)
					{
						orderedList.Add(anthologyAsset2);
					}
				}
			}
		}
		else if (filter == StoryFilter.filterSearch)
		{
			// Search results without a loaded anthology are logged and skipped, and the result
			// order is kept.
			for (int s = 0; s < searchResultIndices.Count; s++)
			{
				int resultIndex = searchResultIndices[s];
				AssetAnthology assetAnthology = AssetLookup.FindAnthology(resultIndex);
				if (null == assetAnthology)
				{
					GameUtils.LogDebugIfEnabled("SceneLobbyManager2.CollectFilteredAinds() - search result " + resultIndex.ToString() + " is not a loaded anthology, skipping");
				}
				else
				{
					orderedList.Add(assetAnthology);
				}
			}
		}
		else
		{
			// Completed is checked first, then unavailable, then the new icon, so each asset lands
			// in exactly one bucket.
			foreach (AssetAnthology anthologyAsset3 in AssetsManager.Instance2.anthologyAssets)
			{
				if (anthologyStates[anthologyAsset3.header.index] == StoryHintKind.hintCompleted)
				{
					completedList.Add(anthologyAsset3);
				}
				else if (anthologyStates[anthologyAsset3.header.index] == StoryHintKind.hintInDevelopment || anthologyStates[anthologyAsset3.header.index] == StoryHintKind.hintOnHiatus || anthologyStates[anthologyAsset3.header.index] == StoryHintKind.hintDiscontinued)
				{
					unavailableList.Add(anthologyAsset3);
				}
				else if (anthologyIcons[anthologyAsset3.header.index] == StoryHintKind.hintNewStory)
				{
					newStoriesList.Add(anthologyAsset3);
				}
				else
				{
					otherList.Add(anthologyAsset3);
				}
			}
			// Each bucket is sorted by descending index and then joined as new, other,
			// unavailable, completed. Example: completed 4 and 9 come last, as 9 then 4.
			completedList = completedList.OrderByDescending((AssetAnthology anthology) => anthology.header.index).ToList();
			unavailableList = unavailableList.OrderByDescending((AssetAnthology anthology) => anthology.header.index).ToList();
			otherList = otherList.OrderByDescending((AssetAnthology anthology) => anthology.header.index).ToList();
			newStoriesList = newStoriesList.OrderByDescending((AssetAnthology anthology) => anthology.header.index).ToList();
			orderedList.AddRange(newStoriesList);
			orderedList.AddRange(otherList);
			orderedList.AddRange(unavailableList);
			orderedList.AddRange(completedList);
		}
		List<int> favoriteIds = Account.Instance2.GetLoadedAssetIds(AssetsManager.Instance2.anthologyAssets);
		// An index is kept if any of its record's five filters equals the requested one, or if the
		// per-filter rule below accepts it. AddUniqueIndex stops repeats when several of these
		// match.
		foreach (AssetAnthology orderedAnthology in orderedList)
		{
			AnthologyScore anthologyScore = RecordRegistry.GetRecordDescriptionOrLog(orderedAnthology.header.index);
			if (anthologyScore != null)
			{
				if (anthologyScore.PrimaryFilter == filter)
				{
					AddUniqueIndex(list, orderedAnthology.header.index);
				}
				if (anthologyScore.SecondaryFilter == filter)
				{
					AddUniqueIndex(list, orderedAnthology.header.index);
				}
				if (anthologyScore.TertiaryFilter == filter)
				{
					AddUniqueIndex(list, orderedAnthology.header.index);
				}
				if (anthologyScore.FourthFilter == filter)
				{
					AddUniqueIndex(list, orderedAnthology.header.index);
				}
				if (anthologyScore.FifthFilter == filter)
				{
					AddUniqueIndex(list, orderedAnthology.header.index);
				}
			}
			// Top-rated and search keep every candidate, whatever its record says.
			if (filter == StoryFilter.filterTopRated || filter == StoryFilter.filterSearch)
			{
				AddUniqueIndex(list, orderedAnthology.header.index);
			}
			if (filter == StoryFilter.filterMostPopular && EntryLoader.HasEntryLimitedFromZero(orderedAnthology.header.index))
			{
				AddUniqueIndex(list, orderedAnthology.header.index);
			}
			// Continue-playing requires progress strictly between 0 and 100, so both unstarted and
			// finished anthologies are left out.
			if (filter == StoryFilter.filterContinuePlaying && anthologyProgressPercents[orderedAnthology.header.index] > 0 && anthologyProgressPercents[orderedAnthology.header.index] < 100)
			{
				AddUniqueIndex(list, orderedAnthology.header.index);
			}
			// Completed requires an account entry, and the header must report completion at the
			// progress GetProgress(-1) returns.
			if (filter == StoryFilter.filterCompleted && Account.Instance2.FindAnthologyEntry(orderedAnthology.header.index) != null && orderedAnthology.header.IsCompletedAt(Account.Instance2.FindAnthologyEntry(orderedAnthology.header.index).GetProgress(-1)))
			{
				AddUniqueIndex(list, orderedAnthology.header.index);
			}
			// favoriteIds comes from GetLoadedAssetIds over the loaded anthology assets.
			if (filter == StoryFilter.filterFavorites && favoriteIds.Contains(orderedAnthology.header.index))
			{
				AddUniqueIndex(list, orderedAnthology.header.index);
			}
		}
		return list;
	}

	private void ResetLobbyUI()
	{
		CommonUserInterface.GetOrFindInstance().ResetConnectingAnimationState();
		ShowEmailCollectPopup2();
	}

	private void AdoptStoryEnvironments()
	{
		// Every story asset pack manager in the scene is emptied into the lobby's lists and then
		// destroyed.
		SceneStoryAssetPackManager[] array = UnityEngine.Object.FindObjectsOfType(typeof(SceneStoryAssetPackManager)) as SceneStoryAssetPackManager[];
		for (int i = 0; i < array.Length; i++)
		{
			for (int j = 0; j < array[i].environmentsBackList.Count; j++)
			{
				if (null != array[i].environmentsBackList[j])
				{
					// Detaching first keeps the environment objects alive when their manager's
					// GameObject is destroyed. Passing false to SetParent keeps their local
					// transform values as world values.
					array[i].environmentsBackList[j].transform.SetParent(null, false);
					backEnvironmentList.Add(array[i].environmentsBackList[j]);
				}
			}
			for (int k = 0; k < array[i].environmentsFrontList.Count; k++)
			{
				if (null != array[i].environmentsFrontList[k])
				{
					array[i].environmentsFrontList[k].transform.SetParent(null, false);
					frontEnvironmentList.Add(array[i].environmentsFrontList[k]);
				}
			}
			for (int l = 0; l < array[i].storyNpcAssets.Count; l++)
			{
				// An NPC asset is added only if the lobby list does not already contain it.
				if (null != array[i].storyNpcAssets[l] && !AssetsManager.Instance2.lobbyLoungeNpcAssets.Contains(array[i].storyNpcAssets[l]))
				{
					AssetsManager.Instance2.lobbyLoungeNpcAssets.Add(array[i].storyNpcAssets[l]);
				}
			}
			UnityEngine.Object.Destroy(array[i].gameObject);
		}
	}

	public void OnFooterRewardsClick()
	{
		// Nothing happens while the offerwall is disabled, and a missing popover is ignored.
		if (!offerwallEnabled)
		{
			return;
		}
		if (null != rewardsPopover)
		{
			rewardsPopover.Toggle();
		}
	}

	public void OnRewardsPopoverOpened()
	{
		// If the downloading flag is set, this opening only clears it and starts nothing.
		if (isDownloadingAssets)
		{
			isDownloadingAssets = false;
		}
		else
		{
			if (!offerwallEnabled || !PlatformChecks.IsDisabledDefault())
			{
				return;
			}
			// A retry needs a non-empty ShareUrl and at least one pending request.
			if (null == Account.Instance2 || Account.Instance2.ShareUrl.Length == 0 || !Account.Instance2.HasAnyPendingRequest())
			{
				return;
			}
			// A running energyTimerCoroutine or a busy lobby blocks a second start. The field
			// holds the started routine, so later openings see it as running.
			if (null != energyTimerCoroutine || IsLobbyBusy())
			{
				return;
			}
			energyTimerCoroutine = StartCoroutine(RetryWithPopupRoutine("rewards menu open", true, 1, false));
		}
	}

	private void ShowBackendErrorPopup4()
	{
		CommonUserInterface.Instance.HideConnectingAnimation();
		// The retry button calls OnSketchesButtonClick, and blockingPopupOpen is cleared once the
		// popup is shown.
		CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("app42error"), LocalizationManager2.Instance.GetLocalizedText("retry"), OnSketchesButtonClick, UiScreenId.popupBackendError, 0f, 28);
		blockingPopupOpen = false;
	}
}
