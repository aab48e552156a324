/*
 * Handles what happens in the story scene when the reader acts or the scene changes.
 * ProcessPremiumChoice takes the checkpoint of the last blocking choice step and checks it in
 * order: a paid cost, then a stat requirement, then the same two checks on the alternate choice
 * set. A paid pick applies its stats locally first and then either plays a rewarded ad or calls
 * the backend. isAdPending blocks a second pick until a branch finishes or passes control to a
 * callback. Other methods fade to a named background layer with black as the fallback, build the
 * love-interests lounge after a screen fade, send premium-choice history in batches of up to
 * eight, remove choice views whose label doesn't match, and reset fast-forward and vignette
 * effects.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using DG.Tweening;
using SimpleJSON;
using UnityStandardAssets.ImageEffects;
using System.Linq;

public partial class SceneStoryManager : MonoBehaviour
{
	/// <summary>
	/// Acts only when the story screen is on top of the screen stack, so canvases and cameras are
	/// never torn down under another screen.
	/// </summary>
	private void RefreshStoryScreen()
	{
		if (ScreenStack.PeekScreen() != UiScreenId.screenStory)
		{
			return;
		}
		DisableAllCanvases();
		DeactivateAllCameras();
		HideOffscreenCharacterRender();
	}

	private void ProcessPremiumChoice()
	{
		// Returns with no effect when there is no choice step or a pick is already being handled.
		// Every branch that finishes here clears isAdPending, but the ad and backend branches
		// return with it still set.
		if ((null == ScreenOverlay.FindLastChoiceStep()) || isAdPending)
			return;

		isAdPending = true;
		// Only a blocking choice step is resolved; for any other step the method just releases the
		// guard at the end.
		if (ScreenOverlay.FindLastChoiceStep().IsBlocking())
		{
			// The step's checkpoint is used as the option index into every per-option list, and
			// the Count check keeps it in range. A cost of zero falls through to the stat checks.
			// Example: checkpoint 2 with Costs {0,0,15} enters this branch, while Costs {0,0,0}
			// does not.
			if ((null != pendingChoice) && (ScreenOverlay.FindLastChoiceStep().GetStep().GetCheckpoint() < pendingChoice.Costs.Count) && (pendingChoice.Costs[ScreenOverlay.FindLastChoiceStep().GetStep().GetCheckpoint()] > 0))
			{
				PassProductInfo gamePass = EntryRegistry.GetEntryByKeyWithFallback(PassCategory.gamePass);
				bool showAsLocked = false;
				// The option is locked only when NeedsSubscription returns true for this
				// checkpoint and there is either no game pass entry or the pass has no time left.
				// The free-avatar live event state is passed in to NeedsSubscription.
				if (pendingChoice.NeedsSubscription(ScreenOverlay.FindLastChoiceStep().GetStep().GetCheckpoint(), LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeAvatar)))
				{
					if ((gamePass == null) || (false == gamePass.HasAnyTimeLeft()))
					{
						showAsLocked = true;
					}
				}

				if (showAsLocked)
				{
					// The guard is cleared before the popup so the reader can pick again after
					// dismissing it. Yes goes to ResetStoryState and no goes to OnUndoCancelled.
					isAdPending = false;
					SubscriptionUpsellTracker.SetPendingUpsell(AnalyticsEventId.subLook);
					CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("passrequiredtoplay"), LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), ResetStoryState, OnUndoCancelled, UiScreenId.popupSignInQuestion);
					return;
				}

				try
				{
					//  Hide undo button straight away (stats change with the premium choice!)
					if(null != storyInterfaceHeaderManager)
					{
						storyInterfaceHeaderManager.HideInterfaceUndoButton();
					}

					// Before any ad or backend call the rewind point is dropped, and an undo point
					// is prepared from the option's extra actions (after PrepareForExtraActions);
					// an option without them clears the undo point. Any exception is only logged,
					// and the flow still goes on to the ad or backend step.
					storyProgress.ClearExtraDataAndMark();
					List<string> extraActionList = pendingChoice.ChoiceOptions[ScreenOverlay.FindLastChoiceStep().GetStep().GetCheckpoint()].CollectLabels();
					if (extraActionList.Count > 0)
					{
						ResetPremiumHistoryState();
						storyProgress.PrepareSnapUndo(extraActionList);
					}
					else
					{
						storyProgress.ClearSnapUndo();
					}
				} catch(System.Exception ex)
				{
					GameUtils.LogException3(ex);
				}

				// show ad for this premium choice?
				if ((false == isLoadingStory) && QualifiesAsAdBasedChoice(
															pendingChoice.ChoiceOptions[ScreenOverlay.FindLastChoiceStep().GetStep().GetCheckpoint()], 
															pendingChoice.CostStrings[ScreenOverlay.FindLastChoiceStep().GetStep().GetCheckpoint()],
															pendingChoice.HasAvatarAssets))
				{
					// Reached only when no story is loading and the option qualifies for an ad.
					// The account is saved before the rewarded ad, and the success callback and
					// both failure callbacks carry on from here.
					Account.Instance2.SaveAll();
					AdsManagerLP.Instance.ShowAdRewarded(onSceneStoryManagerPremiumChoiceAdsProviderAdSuccess, onSceneStoryManagerPremiumChoiceAdsProviderAdFailed, onSceneStoryManagerPremiumChoiceAdsProviderAdFailed);
					return;
				}

				CommonUserInterface.Instance.ShowConnectingAnimation(96);
				// Without an ad, the option is sent to the backend with the story index, the
				// current chapter id, the asset name or none, the save slot and the loading flag.
				// The connecting animation is left showing, and the result arrives in
				// onBackendPremiumChoiceSuccess or onBackendPremiumChoiceException.
				BackendOperationsManager.Instance2.RequestPremiumChoice(	pendingChoice.ChoiceOptions[ScreenOverlay.FindLastChoiceStep().GetStep().GetCheckpoint()],
																			storyHeader.index,
																			Account.Instance2.GetActiveStory2(-1).Header.GetCurrentProgressIndex(),
																			pendingChoice.GetAssetNameOrNone(ScreenOverlay.FindLastChoiceStep().GetStep().GetCheckpoint()),
																			Account.Instance2.GetSaveSlotForStory(storyHeader.index),
																			isLoadingStory,
																			onBackendPremiumChoiceSuccess, onBackendPremiumChoiceException);
				return;
			}

			// Reached only when the option has no positive cost. Both outcomes finish inside this
			// branch, which is why the guard is cleared first.
			if((null != pendingChoice) && (ScreenOverlay.FindLastChoiceStep().GetStep().GetCheckpoint() < pendingChoice.Stats.Count) && (pendingChoice.Stats[ScreenOverlay.FindLastChoiceStep().GetStep().GetCheckpoint()]>0))
			{
				// Check if enough stat for this choice:
				isAdPending = false;
				// StatTypes picks which story stat to read, and the option advances when that
				// value is at least the requirement. Example: a requirement of 5 with a current
				// value of 5 advances; a value of 4 shows the not-enough-stats popup and leaves
				// the step waiting.
				if (GetStoryChoices()[(int)pendingChoice.StatTypes[ScreenOverlay.FindLastChoiceStep().GetStep().GetCheckpoint()]].Value() >= pendingChoice.Stats[ScreenOverlay.FindLastChoiceStep().GetStep().GetCheckpoint()])
				{
					ScreenOverlay.FindLastChoiceStep().Advance(0f, 1);
				}
				else
				{
					CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("holdontitle"), LocalizationManager2.Instance.GetLocalizedText("notenoughstats"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupNotEnoughStats);
				}
				return;
			}

			// Runs the same paid-choice flow on alternatePremiumChoiceSet when pendingChoice had
			// neither a cost nor a stat requirement at this checkpoint. It uses CostTotals,
			// IsChoiceBlockedForPremium, Options, CostLabels, BypassSubscription and
			// GetAssetOrNone in place of the pendingChoice members, and its lock popup passes an
			// extra 0.2f argument.
			if ((null != alternatePremiumChoiceSet) && (ScreenOverlay.FindLastChoiceStep().GetStep().GetCheckpoint() < alternatePremiumChoiceSet.CostTotals.Count) && (alternatePremiumChoiceSet.CostTotals[ScreenOverlay.FindLastChoiceStep().GetStep().GetCheckpoint()] > 0))
			{
				PassProductInfo gamePass = EntryRegistry.GetEntryByKeyWithFallback(PassCategory.gamePass);
				bool showAsLocked = false;
				if (alternatePremiumChoiceSet.IsChoiceBlockedForPremium(ScreenOverlay.FindLastChoiceStep().GetStep().GetCheckpoint(), LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeAvatar)))
				{
					if ((gamePass == null) || (false == gamePass.HasAnyTimeLeft()))
					{
						showAsLocked = true;
					}
				}

				if (showAsLocked)
				{
					isAdPending = false;
					SubscriptionUpsellTracker.SetPendingUpsell(AnalyticsEventId.subLook);
					CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("passrequiredtoplay"), LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), ResetStoryState, OnUndoCancelled, UiScreenId.popupSignInQuestion, 0.2f);
					return;
				}

				try
				{
					//  Hide undo button straight away (stats change with the premium choice!)
					if (null != storyInterfaceHeaderManager)
					{
						storyInterfaceHeaderManager.HideInterfaceUndoButton();
					}

					storyProgress.ClearExtraDataAndMark();
					List<string> extraActionList = alternatePremiumChoiceSet.Options[ScreenOverlay.FindLastChoiceStep().GetStep().GetCheckpoint()].CollectLabels();
					if (extraActionList.Count > 0)
					{
						ResetPremiumHistoryState();
						storyProgress.PrepareSnapUndo(extraActionList);
					}
					else
					{
						storyProgress.ClearSnapUndo();
					}
				}
				catch (System.Exception ex)
				{
					GameUtils.LogException3(ex);
				}

				// show ad for this premium choice?
				if ((false == isLoadingStory) && QualifiesAsAdBasedChoice(
															alternatePremiumChoiceSet.Options[ScreenOverlay.FindLastChoiceStep().GetStep().GetCheckpoint()],
															alternatePremiumChoiceSet.CostLabels[ScreenOverlay.FindLastChoiceStep().GetStep().GetCheckpoint()],
															alternatePremiumChoiceSet.BypassSubscription))
				{
					Account.Instance2.SaveAll();
					AdsManagerLP.Instance.ShowAdRewarded(onSceneStoryManagerPremiumChoiceAdsProviderAdSuccess, onSceneStoryManagerPremiumChoiceAdsProviderAdFailed, onSceneStoryManagerPremiumChoiceAdsProviderAdFailed);
					return;
				}

				CommonUserInterface.Instance.ShowConnectingAnimation(96);
				BackendOperationsManager.Instance2.RequestPremiumChoice(	alternatePremiumChoiceSet.Options[ScreenOverlay.FindLastChoiceStep().GetStep().GetCheckpoint()],
																			storyHeader.index,
																			Account.Instance2.GetActiveStory2(-1).Header.GetCurrentProgressIndex(),
																			alternatePremiumChoiceSet.GetAssetOrNone(ScreenOverlay.FindLastChoiceStep().GetStep().GetCheckpoint()),
																			Account.Instance2.GetSaveSlotForStory(storyHeader.index),
																			isLoadingStory,
																			onBackendPremiumChoiceSuccess, onBackendPremiumChoiceException);
				return;
			}

			// Stat-gated option on the alternate set, checked against StatValues with the same
			// at-least rule as the pendingChoice stat check.
			if ((null != alternatePremiumChoiceSet) && (ScreenOverlay.FindLastChoiceStep().GetStep().GetCheckpoint() < alternatePremiumChoiceSet.StatValues.Count) && (alternatePremiumChoiceSet.StatValues[ScreenOverlay.FindLastChoiceStep().GetStep().GetCheckpoint()] > 0))
			{
				// Check if enough stat for this choice:
				isAdPending = false;
				if (GetStoryChoices()[(int)alternatePremiumChoiceSet.StatTypes[ScreenOverlay.FindLastChoiceStep().GetStep().GetCheckpoint()]].Value() >= alternatePremiumChoiceSet.StatValues[ScreenOverlay.FindLastChoiceStep().GetStep().GetCheckpoint()])
				{
					ScreenOverlay.FindLastChoiceStep().Advance(0f, 1);
				}
				else
				{
					CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("holdontitle"), LocalizationManager2.Instance.GetLocalizedText("notenoughstats"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupNotEnoughStats);
				}
				return;
			}

			//default:
			isAdPending = false;
			// A blocking choice with no cost or stat requirement in either set simply advances.
			ScreenOverlay.FindLastChoiceStep().Advance(0f, 1);
			return;
		}

		// A non-blocking choice step has nothing to resolve, so only the guard is released.
		isAdPending = false;
	}

	private void ShowNotGenuineCopyError()
	{
		// Sets this field to 1, hides the connecting animation and shows an error with the device
		// id appended. Both buttons call QuitApplication, so the popup has no path back into the
		// story.
		premiumChoiceManInTheMiddleAttack = 1;
		CommonUserInterface.Instance.HideConnectingAnimation();
		CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"),
																		LocalizationManager2.Instance.GetLocalizedText("notgenuinecopy") + " (" + Account.Instance2.DeviceId + ")",
																		LocalizationManager2.Instance.GetLocalizedText("ok"),
																		QuitApplication, QuitApplication, UiScreenId.popupAccountSuspended);
	}

	private void SwitchToLiteMode()
	{
		// Sets the account's sync state to the lite build variant, logs that selection to Firebase
		// Analytics, then shows the restart popup.
		Account.Instance2.SetSyncState(BuildVariant.lite);
		FirebaseAnalyticsManager.Instance.LogEvent(true, TelemetryEventCode.gmSelect.ToString(), ClientEventCode.gmLite.ToString(), AnalyticsEventId.gmLocSett.ToString(), false, false);
		ShowRestartPopup();
	}

	private void RequestPendingPremiumHistory()
	{
		try
		{
			// Sends a request only when ids are queued and loungePremiumChoicesHistoryState is 1.
			if ((LoungeOverflowChoices.Count == 0) || (loungePremiumChoicesHistoryState != 1))
				return;

			List<int> batch = new List<int>();
			// Takes up to eight ids from the front of LoungeOverflowChoices and removes them from
			// the queue. With 19 queued, one call sends 8 and leaves 11 for later calls.
			while ((LoungeOverflowChoices.Count > 0) && (batch.Count < 8))
			{
				batch.Add(LoungeOverflowChoices[0]);
				LoungeOverflowChoices.RemoveAt(0);
			}
			// The success and exception callbacks are given by method name as strings, not as
			// delegates.
			BackendOperationsManager.Instance2.RequestGetPremiumChoicesHistory(batch, "OnLoungePremiumChoicesHistorySuccess", "OnLoungePremiumChoicesHistoryException");
		}
		catch (System.Exception ex)
		{
			GameUtils.LogException3(ex);
			// On failure the state becomes 3 and the rest of the queue is dropped, so later calls
			// send nothing until something else changes that state.
			loungePremiumChoicesHistoryState = 3;
			LoungeOverflowChoices.Clear();
		}
	}

	private void HideLoungeInterface()
	{
		// Acts only when a use-item step exists. It applies the disappear state and hides the
		// header, and it advances the step only if the step is blocking.
		if (null != ScreenOverlay.FindLastUseItemStep())
		{
			ApplyDisappearState();
			if (null != storyInterfaceHeaderManager)
			{
				storyInterfaceHeaderManager.Hide();
			}
			if (ScreenOverlay.FindLastUseItemStep().IsBlocking())
			{
				ScreenOverlay.FindLastUseItemStep().Advance(0f, 1);
			}
		}
	}

	/// <summary>
	/// Removes every on-screen and answered choice view whose Label differs from keepName and keeps
	/// only the matching ones; a null or empty keepName removes them all. The kept lists replace
	/// ChoicesOnScreen and AnsweredChoices before the delete coroutines start.
	/// </summary>
	private void StopCharacterCoroutinesByName(string keepName)
	{
		List<BundleViewHolder> toDelete = new List<BundleViewHolder>();
		List<BundleViewHolder> toKeep = new List<BundleViewHolder>();
		for (int i = 0; i < ChoicesOnScreen.Count; i++)
		{
			if (string.IsNullOrEmpty(keepName) || !ChoicesOnScreen[i].Label.Equals(keepName))
				toDelete.Add(ChoicesOnScreen[i]);
			else
				toKeep.Add(ChoicesOnScreen[i]);
		}
		ChoicesOnScreen = toKeep;
		// This coroutine starts even for an empty list, while the answered views get their
		// coroutine only when there are any to delete.
		StartCoroutine(DeleteObjectsIterator(toDelete));

		List<BundleViewHolder> answeredToDelete = new List<BundleViewHolder>();
		List<BundleViewHolder> answeredToKeep = new List<BundleViewHolder>();
		for (int i = 0; i < AnsweredChoices.Count; i++)
		{
			if (string.IsNullOrEmpty(keepName) || !AnsweredChoices[i].Label.Equals(keepName))
				answeredToDelete.Add(AnsweredChoices[i]);
			else
				answeredToKeep.Add(AnsweredChoices[i]);
		}
		AnsweredChoices = answeredToKeep;
		if (answeredToDelete.Count > 0)
		{
			StartCoroutine(DeleteObjectsRoutine(answeredToDelete));
		}
	}

	private void OpenProfileSaveInput()
	{
		// Adds -105 to the account bucket, then opens the profile save input popup.
		Account.Instance2.AddToBucket(-105);
		CommonUserInterface.Instance.ShowPopupProfileSaveCutsceneInput();
	}

	private void ShowAchievementReward()
	{
		CommonUserInterface.Instance.HideConnectingAnimation();
		// With a positive achievementSyncReward, a congratulations popup shows that diamond
		// amount, and both of its buttons go on to EnsureStoryAssetsLoaded. With zero or less it
		// goes straight there, so the asset load runs on both paths.
		if (achievementSyncReward > 0)
		{
			CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("congratstitle"),
																		LocalizationManager2.Instance.GetLocalizedText("youreceived"),
																		LocalizationManager2.Instance.GetLocalizedText("ok"),
																		EnsureStoryAssetsLoaded, EnsureStoryAssetsLoaded, UiScreenId.popupPurchaseSuccess).ShowDiamonds(achievementSyncReward);
			return;
		}
		EnsureStoryAssetsLoaded();
	}

	private void LoadLoungeVariableNames()
	{
		// choiceLabels is cleared first and set only at the very end, so an early return or an
		// exception leaves it null.
		choiceLabels = null;
		try
		{
			if ((null == anthology) || (null == anthology.header))
				return;

			// Names come from the character variable and condition fields of the anthology's
			// lounge group. A missing or disabled group returns before the profile entries are
			// read.
			LoungeGroup loungeGroup = AssetsManager.Instance2.lobbyDataAsset.GetData().GetGroupForAnthology(anthology.header.index);
			if ((loungeGroup == null) || (false == loungeGroup.IsEnabled))
				return;

			List<string> variableNames = new List<string>();
			for (int i = 0; i < loungeGroup.Sections.Count; i++)
			{
				for (int j = 0; j < loungeGroup.Sections[i].Characters.Count; j++)
				{
					AddUniqueTag(variableNames, loungeGroup.Sections[i].Characters[j].VariableName);
					AddUniqueTag(variableNames, loungeGroup.Sections[i].Characters[j].ConditionVariableName);
				}
			}

			// Profile entries are filtered again by their ant field against the anthology index.
			// Their var, varCondition and varConditionLocked values are added through
			// AddUniqueTag, as the lounge names were.
			JSONArray profileEntries = (null != AssetsManager.Instance2.profileDataAsset) ? AssetsManager.Instance2.profileDataAsset.GetEntriesForAnthology(anthology.header.index) : null;
			if (null != profileEntries)
			{
				for (int i = 0; i < profileEntries.Count; i++)
				{
					JSONObject entry = profileEntries[i].AsObject;
					if (entry["ant"].AsInt == anthology.header.index)
					{
						AddUniqueTag(variableNames, (string)entry["var"]);
						AddUniqueTag(variableNames, (string)entry["varCondition"]);
						AddUniqueTag(variableNames, (string)entry["varConditionLocked"]);
					}
				}
			}
			choiceLabels = variableNames;
		}
		catch (System.Exception ex)
		{
			GameUtils.LogException3(ex);
			choiceLabels = null;
		}
	}

	private void FadeToLayer2(string layerName, float duration)
	{
		// Cancels any running environment morph, then fades in the layer whose GameObject name
		// equals layerName and resets every other layer. If no name matches, the same pass runs
		// for a layer named black. If that is missing too, a debug message is logged and every
		// layer ends up reset.
		if (null != environmentMorphManager)
		{
			environmentMorphManager.CancelImmediateIfBusy();
		}

		// Below body format version 2 the target always uses FadeIn. From version 2 an already
		// active target uses FadeInFromCurrent instead. The black fallback uses FadeIn in both
		// cases.
		if (Account.Instance2.GetActiveStory2(-1).Body.GetFormatVersion() < 2)
		{
			bool found = false;
			for (int i = 0; i < fadeLayers.Count; i++)
			{
				if (fadeLayers[i].gameObject.name.Equals(layerName))
				{
					found = true;
					fadeLayers[i].SetFadeInDuration(duration);
					fadeLayers[i].FadeIn(null);
				}
				else
				{
					fadeLayers[i].Reset();
				}
			}

			if (!found)
			{
				layerName = "black";
				for (int i = 0; i < fadeLayers.Count; i++)
				{
					if (fadeLayers[i].gameObject.name.Equals(layerName))
					{
						found = true;
						fadeLayers[i].SetFadeInDuration(duration);
						fadeLayers[i].FadeIn(null);
					}
					else
					{
						fadeLayers[i].Reset();
					}
				}

				if (!found)
				{
					GameUtils.LogDebugIfOn("Error. FadeSrc(), layer " + layerName + " not found.");
				}
			}
		}
		else
		{
			bool found = false;
			for (int i = 0; i < fadeLayers.Count; i++)
			{
				if (fadeLayers[i].gameObject.name.Equals(layerName))
				{
					found = true;
					fadeLayers[i].SetFadeInDuration(duration);
					if (!fadeLayers[i].gameObject.activeSelf)
						fadeLayers[i].FadeIn(null);
					else
						fadeLayers[i].FadeInFromCurrent(null);
				}
				else
				{
					fadeLayers[i].Reset();
				}
			}

			if (!found)
			{
				layerName = "black";
				for (int i = 0; i < fadeLayers.Count; i++)
				{
					if (fadeLayers[i].gameObject.name.Equals(layerName))
					{
						found = true;
						fadeLayers[i].SetFadeInDuration(duration);
						fadeLayers[i].FadeIn(null);
					}
					else
					{
						fadeLayers[i].Reset();
					}
				}

				if (!found)
				{
					GameUtils.LogDebugIfOn("Error. FadeSrc(), layer " + layerName + " not found.");
				}
			}
		}
	}

	private void OpenLoveInterestsLounge()
	{
		// Clears loading state and the pending chapter flag, collects asset packs and hides the
		// connecting animation. It then starts a screen fade whose callback builds the lounge.
		// ResetTransitionCounters runs right after the fade is started.
		ResetLoadingAndHidePopup();
		IsChapterLoadPending = false;
		CollectAssetPacks();
		CommonUserInterface.Instance.HideConnectingAnimation();
		CommonUserInterface.Instance.GetFader().FadeIn(OnNeedToOpenLoveInterestsLoungePart2);
		ResetTransitionCounters();
	}

	public void OnNeedToOpenLoveInterestsLoungePart2()
	{
		// Pauses and hides the story header, turns off canvases, the offscreen character render
		// and cameras, and pauses audio only when PauseVideoLayers returns true.
		if (null != storyInterfaceHeaderManager)
		{
			storyInterfaceHeaderManager.PauseEvents();
			storyInterfaceHeaderManager.Hide();
		}
		DisableAllCanvases();
		HideOffscreenCharacterRender();
		if (PauseVideoLayers())
		{
			PauseAllAudio2();
		}
		DeactivateAllCameras();

		SceneLoungeManager loungeManager = AssetsManager.Instance2.GetSceneLoungeManager(0);
		loungeManager.SetLoungeCharacters(PremiumChoiceEntries);
		// PremiumChoiceLabels and PremiumChoiceIds are read with the same index, so the two lists
		// must stay parallel. For each label the environment is copied under its source name, and
		// a matching NPC object is copied too; both go to SetLoungeEnvironment under the same id.
		// A missing environment skips that label, NPC included.
		for (int i = 0; i < PremiumChoiceLabels.Count; i++)
		{
			GameObject environment = FindEnvironmentObject(PremiumChoiceLabels[i]);
			if (null == environment)
			{
				GameUtils.LogDebugIfOn("OnNeedToOpenLoveInterestsLoungePart2(), lounge environment not found:" + PremiumChoiceLabels[i]);
				continue;
			}

			GameObject environmentCopy = Instantiate(environment);
			environmentCopy.name = environment.name;
			loungeManager.SetLoungeEnvironment(PremiumChoiceIds[i], environmentCopy);

			GameObject npcObject = FindNpcGameObject(PremiumChoiceLabels[i]);
			if (null != npcObject)
			{
				GameObject npcCopy = Instantiate(npcObject);
				npcCopy.name = npcObject.name;
				loungeManager.SetLoungeEnvironment(PremiumChoiceIds[i], npcCopy);
			}
		}
		loungeManager.Show(false);
		AudioManager.SharedInstance.FadeMusic(1f, 1f);
	}

	private void ResetFastForwardState()
	{
		// Stops fast-forward through the no-event-dispatch call and puts the custom speed factor
		// back to 1.
		if (null != fastForwardManager)
			fastForwardManager.OnFastFowardStopNoEvetDispatch();

		DebugSettings.customSpeedFactor = 1;

		// Only the first camera whose name contains CameraBundlesVFXTopMost is examined. If its
		// vignette effect is enabled and its lerp direction is not 1, the lerp is reset to 1 and
		// PlayStoryTransition starts as VignetteLerpCoroutine.
		for (int i = 0; i < cameras.Count; i++)
		{
			if (cameras[i].gameObject.name.Contains("CameraBundlesVFXTopMost"))
			{
				if ((null != cameras[i].gameObject.GetComponent<VignetteFisheyeGrayscale>()) && (cameras[i].gameObject.GetComponent<VignetteFisheyeGrayscale>().enabled))
				{
					if (cameras[i].gameObject.GetComponent<VignetteFisheyeGrayscale>().GetLerpDirection() != 1)
					{
						cameras[i].gameObject.GetComponent<VignetteFisheyeGrayscale>().ResetLerp(1);
						VignetteLerpCoroutine = StartCoroutine(StoryTransitionIterator());
					}
				}

				break;
			}
		}
	}

	public void CheckChapterEndCompletion()
	{
		// Advances the last step only when the tail entry is a chapter end and the top step's
		// environment set has reached the done phase; otherwise it does nothing.
		if ((ScreenOverlay.GetTailEntry().GetStep().Type == CutsceneStep.CommandType.chapterEnd) && (ScreenOverlay.PeekTopStep().GetEnvironmentSet().CurrentPhase == StoryStepEnvironmentSet.EnvironmentSetPhase.done))
		{
			ScreenOverlay.PeekLastStep().Advance(1076f, 0);
		}
	}
}
